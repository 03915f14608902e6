/*
 * A per-property Score that may be null, with an IsCalculated flag.
 */
namespace LorreVex.Report.API.DTO {
    public class MappingScore {
        public string PropertyKey { get; set; }
        public double? Score { get; set; }
        public bool IsCalculated { get; set; }
    }
}

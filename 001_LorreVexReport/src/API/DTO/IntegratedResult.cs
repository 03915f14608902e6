/*
 * Links an Id to one result through its ResultType and ResultId.
 */
namespace LorreVex.Report.API.DTO {
    public class IntegratedResult {
        public string Id { get; set; }
        public string ResultType { get; set; }
        public string ResultId { get; set; }
    }
}

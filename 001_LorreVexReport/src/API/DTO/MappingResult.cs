/*
 * One property key with the raw and display value from each side; any of those values may be null.
 */
namespace LorreVex.Report.API.DTO {
    public class MappingResult {
        public string PropertyKey { get; set; }
        public string? FirstValue { get; set; }
        public string? FirstDisplayValue { get; set; }
        public string? SecondValue { get; set; }
        public string? SecondDisplayValue { get; set; }
    }
}

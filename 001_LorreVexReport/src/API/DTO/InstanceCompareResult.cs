/*
 * Same shape as CompareResult, but tied to owning instances rather than owning elements, and those
 * instance ids may be null.
 */
namespace LorreVex.Report.API.DTO {
    public class InstanceCompareResult {
        public string PropertyKey { get; set; }
        public string FirstValue { get; set; }
        public string SecondValue { get; set; }
        public string FirstDisplayValue { get; set; }
        public string SecondDisplayValue { get; set; }
        public string? FirstOwnerInstanceId { get; set; }
        public string? SecondOwnerInstanceId { get; set; }
        public string Result { get; set; }
    }
}

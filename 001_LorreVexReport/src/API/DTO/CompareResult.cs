/*
 * One compared property: the raw and display value from each side, the element that owns each
 * value, and the Result text for the pair.
 */
namespace LorreVex.Report.API.DTO {
    public class CompareResult {
        public string PropertyKey { get; set; }
        public string FirstValue { get; set; }
        public string SecondValue { get; set; }
        public string FirstDisplayValue { get; set; }
        public string SecondDisplayValue { get; set; }
        public string FirstOwnerElementId { get; set; }
        public string SecondOwnerElementId { get; set; }
        public string Result { get; set; }
    }
}

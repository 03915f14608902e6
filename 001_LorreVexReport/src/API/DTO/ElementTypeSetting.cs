/*
 * Holds an on/off flag for one element type.
 */
namespace LorreVex.Report.API.DTO {
    public class ElementTypeSetting {
        public string ElementType { get; set; }
        public bool IsEnabled { get; set; }
    }
}

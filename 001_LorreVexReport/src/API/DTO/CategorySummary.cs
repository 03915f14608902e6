/*
 * Counts of Same, Diff and CantCompare outcomes for one element type, paired with an optional
 * Category.
 */
namespace LorreVex.Report.API.DTO {
    public class CategorySummary {
        public string ElementType { get; set; }
        public string? Category { get; set; }
        public int Same { get; set; }
        public int Diff { get; set; }
        public int CantCompare { get; set; }
    }
}

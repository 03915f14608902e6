/*
 * Same, Diff, SourceOnly and TargetOnly counts for one ElementType.
 */
namespace LorreVex.Report.API.DTO {
    public class TypeSummary {
        public string ElementType { get; set; }
        public int Same { get; set; }
        public int Diff { get; set; }
        public int SourceOnly { get; set; }
        public int TargetOnly { get; set; }
    }
}

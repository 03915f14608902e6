/*
 * Holds one keyless row per file, element type and category, with integer Same, Diff and
 * CantCompare values.
 */
namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels;

public class CategorySummaryQueryModel
{
    public Guid ConfiguratorFileId { get; set; }
    public string ElementType { get; set; }
    public string Category { get; set; }
    public int Same { get; set; }
    public int Diff { get; set; }
    public int CantCompare { get; set; }
}

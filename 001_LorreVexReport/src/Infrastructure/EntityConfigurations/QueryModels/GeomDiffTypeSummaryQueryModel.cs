/*
 * Holds one keyless row with a GeomDiffType label and its integer Diff value for a file and
 * component pair.
 */
namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels;

public class GeomDiffTypeSummaryQueryModel
{
    public Guid ConfiguratorFileId { get; set; }
    public Guid ComponentPairId { get; set; }
    public Guid? FirstComponentId { get; set; }
    public Guid? SecondComponentId { get; set; }
    public string GeomDiffType { get; set; }
    public int Diff { get; set; }
}

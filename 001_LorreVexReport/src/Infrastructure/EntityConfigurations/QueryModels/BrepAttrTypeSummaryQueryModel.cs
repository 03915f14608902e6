/*
 * Holds one keyless BrepAttrType summary row with the file and component pair ids, nullable
 * component ids, the attribute type and four integer tallies.
 */
namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels;

public class BrepAttrTypeSummaryQueryModel
{
    public Guid ConfiguratorFileId { get; set; }
    public Guid ComponentPairId { get; set; }
    public Guid? FirstComponentId { get; set; }
    public Guid? SecondComponentId { get; set; }
    public string BrepAttrType { get; set; }
    public int Same { get; set; }
    public int Diff { get; set; }
    public int SourceOnly { get; set; }
    public int TargetOnly { get; set; }
}

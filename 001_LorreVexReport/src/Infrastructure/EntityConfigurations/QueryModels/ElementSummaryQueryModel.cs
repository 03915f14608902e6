/*
 * Holds one keyless row per element result, tied to its component pair; the component and element
 * ids are nullable, so either side may be absent.
 */
namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels;

public class ElementSummaryQueryModel
{
    public Guid ConfiguratorFileId { get; set; }
    public Guid ElementResultId { get; set; }
    public Guid ComponentPairId { get; set; }
    public Guid? FirstComponentId { get; set; }
    public Guid? SecondComponentId { get; set; }
    public Guid? FirstElementId { get; set; }
    public Guid? SecondElementId { get; set; }
    public string ElementType { get; set; }
    public int Result { get; set; }
}

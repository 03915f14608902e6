/*
 * Holds one keyless row per component result, with nullable first and second component ids and an
 * integer Result.
 */
namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels;

public class ComponentSummaryQueryModel
{
    public Guid ConfiguratorFileId { get; set; }
    public Guid ComponentResultId { get; set; }
    public Guid? FirstComponentId { get; set; }
    public Guid? SecondComponentId { get; set; }
    public int Result { get; set; }
}

/*
 * Holds one keyless row per instance result, with nullable first and second instance ids and an
 * integer Result.
 */
namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels;

public class InstanceSummaryQueryModel
{
    public Guid ConfiguratorFileId { get; set; }
    public Guid InstanceResultId { get; set; }
    public Guid? FirstInstanceId { get; set; }
    public Guid? SecondInstanceId { get; set; }
    public int Result { get; set; }
}

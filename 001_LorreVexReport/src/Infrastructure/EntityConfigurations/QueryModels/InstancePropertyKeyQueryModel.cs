/*
 * Holds one keyless row naming a PropertyKey for a file and an optional pair of instance ids.
 */
namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels;

public class InstancePropertyKeyQueryModel
{
    public Guid ConfiguratorFileId { get; set; }
    public Guid? FirstInstanceId { get; set; }
    public Guid? SecondInstanceId { get; set; }
    public string PropertyKey { get; set; }
}

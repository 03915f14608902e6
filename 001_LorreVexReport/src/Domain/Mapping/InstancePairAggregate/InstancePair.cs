/*
 * Matches an instance of the first model with one of the second under a configurator file. Either
 * instance may be null and is then stored as a null Id; unlike ElementPair, no ownership check is
 * made.
 */
using LorreVex.Report.Domain.ComparableModel.InstanceAggregate;
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Mapping.InstancePairAggregate;
public class InstancePair
    : Entity, IAggregateRoot
{
    public Guid ConfiguratorFileId { get; private set; }
    public Guid? FirstInstanceId { get; private set; }
    public Guid? SecondInstanceId { get; private set; }

    protected InstancePair()
    {
        this.Id = Guid.NewGuid();
    }

    public InstancePair(ConfiguratorFile configuratorFile, Instance? first, Instance? second)
        : this()
    {
        this.ConfiguratorFileId = configuratorFile.Id;
        this.FirstInstanceId = first?.Id;
        this.SecondInstanceId = second?.Id;
    }
}

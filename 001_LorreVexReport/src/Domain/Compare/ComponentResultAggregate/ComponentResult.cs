using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.Mapping.ComponentPairAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.ComponentResultAggregate;
/// <summary>
/// Records one component pair of a configurator file; only the ids are kept.
/// </summary>
public class ComponentResult
    : Entity, IAggregateRoot
{
    public Guid ConfiguratorFileId { get; private set; }
    public Guid ComponentPairId { get; private set; }

    protected ComponentResult()
    {
        this.Id = Guid.NewGuid();
    }

    public ComponentResult(ConfiguratorFile configuratorFile, ComponentPair componentPair)
        : this()
    {
        this.ConfiguratorFileId = configuratorFile.Id;
        this.ComponentPairId = componentPair.Id;
    }
}

/*
 * Matches a component of the first model with one of the second under a configurator file,
 * together with their comparison Result. Either component may be null, and its Id is then stored
 * as null; the constructor does not check that Result agrees with which sides are present.
 */
using LorreVex.Report.Domain.ComparableModel.ComponentAggregate;
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Mapping.ComponentPairAggregate;
public class ComponentPair
    : Entity, IAggregateRoot
{
    public Guid ConfiguratorFileId { get; private set; }
    public Guid? FirstComponentId { get; private set; }
    public Guid? SecondComponentId { get; private set; }
    public Result Result { get; private set; }

    protected ComponentPair()
    {
        this.Id = Guid.NewGuid();
    }

    public ComponentPair(ConfiguratorFile configuratorFile, Component? first, Component? second, Result result)
        : this()
    {
        this.ConfiguratorFileId = configuratorFile.Id;
        this.FirstComponentId = first?.Id;
        this.SecondComponentId = second?.Id;
        this.Result = result;
    }
}

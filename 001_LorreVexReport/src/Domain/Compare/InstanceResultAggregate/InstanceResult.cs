/*
 * Collects the per-property comparison outcomes for one instance pair under a configurator file.
 * Only the Ids of the file and the pair are stored, and the outcomes are copied into a private
 * list that is exposed read-only.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.Mapping.InstancePairAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.InstanceResultAggregate;
public class InstanceResult
    : Entity, IAggregateRoot
{
    public Guid ConfiguratorFileId { get; private set; }
    public Guid InstancePairId { get; private set; }

    private readonly List<InstancePropertyResult> _propertyResults;
    public IReadOnlyCollection<InstancePropertyResult> PropertyResults => this._propertyResults;

    protected InstanceResult()
    {
        this.Id = Guid.NewGuid();
        this._propertyResults = new List<InstancePropertyResult>();
    }

    /// <summary>
    /// propertyResults is enumerated once here; an empty sequence gives an empty result list.
    /// </summary>
    public InstanceResult(ConfiguratorFile configuratorFile, InstancePair pair, IEnumerable<InstancePropertyResult> propertyResults)
        : this()
    {
        this.ConfiguratorFileId = configuratorFile.Id;
        this.InstancePairId = pair.Id;
        this._propertyResults.AddRange(propertyResults);
    }
}

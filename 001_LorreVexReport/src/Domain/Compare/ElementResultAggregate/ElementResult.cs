/*
 * Collects the per-property outcomes of one element pair inside one configurator file. It keeps
 * only the two ids and a list that is filled once at construction and exposed read-only.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.Mapping.ElementPairAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.ElementResultAggregate;
/// <summary>
/// Per-property outcomes for one element pair within a configurator file.
/// </summary>
public class ElementResult
    : Entity, IAggregateRoot
{
    public Guid ConfiguratorFileId { get; private set; }
    public Guid ElementPairId { get; private set; }

    private readonly List<ElementPropertyResult> _propertyResults;
    public IReadOnlyCollection<ElementPropertyResult> PropertyResults => this._propertyResults;

    /// <summary>
    /// Creating the list here gives the public constructor, which chains to this one, a target for
    /// AddRange.
    /// </summary>
    protected ElementResult()
    {
        this.Id = Guid.NewGuid();
        this._propertyResults = new List<ElementPropertyResult>();
    }

    public ElementResult(ConfiguratorFile configuratorFile, ElementPair pair, IEnumerable<ElementPropertyResult> propertyResults)
        : this()
    {
        this.ConfiguratorFileId = configuratorFile.Id;
        this.ElementPairId = pair.Id;
        // Outcomes are kept in the order given, and repeated keys stay as separate entries.
        this._propertyResults.AddRange(propertyResults);
    }
}

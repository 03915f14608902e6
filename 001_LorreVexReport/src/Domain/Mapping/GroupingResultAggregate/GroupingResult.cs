/*
 * Records the candidate pairs found by grouping for one element type and property key under a
 * configurator file. The pairs are value objects copied into a private list and exposed read-only.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Mapping.GroupingResultAggregate;
public class GroupingResult
    : Entity, IAggregateRoot
{
    private readonly List<GroupingResultCandidatePair> _candidatePairs;

    public Guid ConfiguratorFileId { get; private set; }
    public string ElementType { get; private set; }
    public string PropertyKey { get; private set; }
    public IReadOnlyCollection<GroupingResultCandidatePair> CandidatePairs => this._candidatePairs;

    protected GroupingResult()
    {
        this.Id = Guid.NewGuid();
        this._candidatePairs = new List<GroupingResultCandidatePair>();
    }

    /// <summary>
    /// candidatePairs is enumerated once; duplicates are kept as given, because List.AddRange does
    /// no filtering.
    /// </summary>
    public GroupingResult(ConfiguratorFile configuratorFile, string elementType, string propertyKey, IEnumerable<GroupingResultCandidatePair> candidatePairs)
        : this()
    {
        this.ConfiguratorFileId = configuratorFile.Id;
        this.ElementType = elementType;
        this.PropertyKey = propertyKey;
        this._candidatePairs.AddRange(candidatePairs);
    }
}

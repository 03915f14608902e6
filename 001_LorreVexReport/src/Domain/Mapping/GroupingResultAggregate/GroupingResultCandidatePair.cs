/*
 * Value object holding the first and second Ids of one candidate pair; it yields FirstId then
 * SecondId as its atomic values, so (a, b) and (b, a) give different value sequences.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Mapping.GroupingResultAggregate;
public class GroupingResultCandidatePair
    : ValueObject
{
    public Guid FirstId { get; private set; }
    public Guid SecondId { get; private set; }

    protected GroupingResultCandidatePair()
    {
    }

    public GroupingResultCandidatePair(Guid firstId, Guid secondId)
    {
        this.FirstId = firstId;
        this.SecondId = secondId;
    }

    protected override IEnumerable<object?> GetAtomicValues()
    {
        yield return FirstId;
        yield return SecondId;
    }
}

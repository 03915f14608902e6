/*
 * Declares storage operations for InstanceResult records, alongside the base repository contract:
 * lookup by Guid, single and bulk adds, and lookup by instance pair.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.InstanceResultAggregate;

public interface IInstanceResultRepository : IRepository<InstanceResult>
{
    ValueTask<InstanceResult> GetAsync(Guid id);
    InstanceResult Add(InstanceResult instanceResult);
    void BulkInsert(IEnumerable<InstanceResult> instanceResults);
    /// <summary>
    /// Returns a single InstanceResult for an instance pair rather than a sequence.
    /// </summary>
    InstanceResult GetByInstancePair(Guid instancePairId);
}

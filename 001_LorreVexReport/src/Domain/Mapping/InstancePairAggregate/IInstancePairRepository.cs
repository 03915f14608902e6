/*
 * Declares storage for InstancePair records: lookup by Guid, single and bulk adds, and listing the
 * pairs that belong to one configurator file.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Mapping.InstancePairAggregate;

public interface IInstancePairRepository : IRepository<InstancePair>
{
    ValueTask<InstancePair> GetAsync(Guid id);
    InstancePair Add(InstancePair instancePair);
    void BulkInsert(IEnumerable<InstancePair> instancePairs);
    IEnumerable<InstancePair> GetAllPairInConfiguratorFile(Guid configuratorFileId);
}

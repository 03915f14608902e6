/*
 * Declares storage for ComponentPair records: lookup by Guid, single and bulk adds, and listing
 * the pairs that belong to one configurator file.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Mapping.ComponentPairAggregate;

public interface IComponentPairRepository : IRepository<ComponentPair>
{
    ValueTask<ComponentPair> GetAsync(Guid id);
    ComponentPair Add(ComponentPair componentPair);
    void BulkInsert(IEnumerable<ComponentPair> componentPairs);
    IEnumerable<ComponentPair> GetAllPairInConfiguratorFile(Guid configuratorFileId);
}

/*
 * Declares storage for ElementPair records: lookup by Guid, single and bulk adds, and listing the
 * pairs scoped to one component pair's Guid.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Mapping.ElementPairAggregate;

public interface IElementPairRepository : IRepository<ElementPair>
{
    ValueTask<ElementPair> GetAsync(Guid id);
    ElementPair Add(ElementPair elementPair);
    void BulkInsert(IEnumerable<ElementPair> elementPairs);
    IEnumerable<ElementPair> GetAllPairInComponent(Guid componentPairId);
}

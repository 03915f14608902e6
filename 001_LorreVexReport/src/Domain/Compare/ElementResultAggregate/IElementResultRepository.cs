/*
 * Repository contract for ElementResult; GetByElementPair returns one result for an element pair
 * id, not a collection.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.ElementResultAggregate;

public interface IElementResultRepository : IRepository<ElementResult>
{
    ValueTask<ElementResult> GetAsync(Guid id);

    ElementResult Add(ElementResult elementResult);

    void BulkInsert(IEnumerable<ElementResult> elementResults);

    ElementResult GetByElementPair(Guid elementPairId);
}

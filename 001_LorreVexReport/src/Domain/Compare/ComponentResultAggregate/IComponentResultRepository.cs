/*
 * Repository contract for ComponentResult; GetByComponentPair returns one result for a component
 * pair id, not a collection.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.ComponentResultAggregate;

public interface IComponentResultRepository : IRepository<ComponentResult>
{
    ValueTask<ComponentResult> GetAsync(Guid id);

    ComponentResult Add(ComponentResult componentResult);

    void BulkInsert(IEnumerable<ComponentResult> componentResults);

    ComponentResult GetByComponentPair(Guid componentPairId);
}

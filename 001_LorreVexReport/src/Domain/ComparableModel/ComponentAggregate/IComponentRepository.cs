/*
 * Repository contract for Component: fetch by id, add one, bulk-insert many, and list all
 * components in a model.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ComparableModel.ComponentAggregate;

public interface IComponentRepository : IRepository<Component>
{
    ValueTask<Component> GetAsync(Guid id);

    Component Add(Component component);

    void BulkInsert(IEnumerable<Component> components);

    IEnumerable<Component> GetAllInModel(Guid modelId);
}

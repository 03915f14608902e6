/*
 * Model repository contract: lookup by id and single add only.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ComparableModel.ModelAggregate;

public interface IModelRepository : IRepository<Model>
{
    ValueTask<Model> GetAsync(Guid id);

    Model Add(Model model);
}

/*
 * Repository contract for Instance with lookup by id, single and bulk insertion, and listing by
 * component id.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ComparableModel.InstanceAggregate;

public interface IInstanceRepository : IRepository<Instance>
{
    ValueTask<Instance> GetAsync(Guid id);

    Instance Add(Instance instance);

    void BulkInsert(IEnumerable<Instance> instances);

    IEnumerable<Instance> GetAllInComponent(Guid compoId);
}

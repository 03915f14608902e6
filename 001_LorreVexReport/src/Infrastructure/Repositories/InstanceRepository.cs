/*
 * Adds and reads Instance entities in ReportContext, by id or by the component they originally
 * belong to.
 */
using LorreVex.Report.Domain.ComparableModel.InstanceAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories;

public class InstanceRepository : IInstanceRepository
{
    private readonly ReportContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public InstanceRepository(ReportContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public Instance Add(Instance instance)
    {
        return _context.Instances.Add(instance).Entity;
    }

    public void BulkInsert(IEnumerable<Instance> instances)
    {
        _context.BulkInsert(instances);
    }

    public ValueTask<Instance> GetAsync(Guid id)
    {
        return _context.Instances.FindAsync(id);
    }

    /// <summary>
    /// This compares against OriginalComponentId and is evaluated lazily, so the context must still
    /// be alive when the caller iterates.
    /// </summary>
    public IEnumerable<Instance> GetAllInComponent(Guid compoId)
    {
        return _context.Instances.Where(x => x.OriginalComponentId == compoId);
    }
}

/*
 * Adds Model entities to ReportContext and finds them by key, with the insert deferred until
 * UnitOfWork saves.
 */
using LorreVex.Report.Domain.ComparableModel.ModelAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories;

public class ModelRepository : IModelRepository
{
    private readonly ReportContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public ModelRepository(ReportContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public Model Add(Model model)
    {
        return _context.Models.Add(model).Entity;
    }

    public ValueTask<Model> GetAsync(Guid id)
    {
        return _context.Models.FindAsync(id);
    }
}

/*
 * Stores and looks up ElementResult entities through ReportContext; nothing added here reaches the
 * database until the caller saves through UnitOfWork, which is that same context.
 */
using LorreVex.Report.Domain.Compare.ElementResultAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories;

public class ElementResultRepository : IElementResultRepository
{
    private readonly ReportContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public ElementResultRepository(ReportContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public ElementResult Add(ElementResult elementResult)
    {
        return _context.ElementResults.Add(elementResult).Entity;
    }

    public void BulkInsert(IEnumerable<ElementResult> elementResults)
    {
        _context.BulkInsert(elementResults);
    }

    public ValueTask<ElementResult> GetAsync(Guid id)
    {
        return _context.ElementResults.FindAsync(id);
    }

    /// <summary>
    /// First throws InvalidOperationException when no result has this pair id, and if several
    /// match, which one is returned is not fixed because the query has no ordering.
    /// </summary>
    public ElementResult GetByElementPair(Guid elementPairId)
    {
        return _context.ElementResults.First(x => x.ElementPairId == elementPairId);
    }
}

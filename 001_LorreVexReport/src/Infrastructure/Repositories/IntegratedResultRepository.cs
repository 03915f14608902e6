/*
 * Adds IntegratedResult entities to ReportContext, singly or in bulk, and looks one up by primary
 * key.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorreVex.Report.Domain.Compare.IntegratedResultAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories;

public class IntegratedResultRepository : IIntegratedResultRepository
{
    private readonly ReportContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public IntegratedResultRepository(ReportContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    /// <summary>
    /// The entity is tracked as Added and is inserted on the next save through UnitOfWork.
    /// </summary>
    public IntegratedResult Add(IntegratedResult integratedResult)
    {
        return _context.IntegratedResults.Add(integratedResult).Entity;
    }

    public void BulkInsert(IEnumerable<IntegratedResult> integratedResults)
    {
        _context.BulkInsert(integratedResults);
    }

    /// <summary>
    /// Returns an entity the context already tracks without a database round trip, or null when the
    /// key is not found.
    /// </summary>
    public ValueTask<IntegratedResult> GetAsync(Guid id)
    {
        return _context.IntegratedResults.FindAsync(id);
    }
}

/*
 * Persists GeomDiffResult entities in ReportContext and fetches them by id or by their owning
 * component pair, with UnitOfWork as the save point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain.Compare.GeomDiffResultAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Report.Infrastructure.Repositories;

public class GeomDiffResultRepository : IGeomDiffResultRepository
{
    private readonly ReportContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public GeomDiffResultRepository(ReportContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public GeomDiffResult Add(GeomDiffResult geomDiffResult)
    {
        return _context.GeomDiffResults.Add(geomDiffResult).Entity;
    }

    /// <summary>
    /// The whole sequence goes to the context's BulkInsert rather than being added one entity at a
    /// time to GeomDiffResults.
    /// </summary>
    public void BulkInsert(IEnumerable<GeomDiffResult> geomDiffResults)
    {
        _context.BulkInsert(geomDiffResults);
    }

    public ValueTask<GeomDiffResult> GetAsync(Guid id)
    {
        return _context.GeomDiffResults.FindAsync(id);
    }

    /// <summary>
    /// This matches OwnerComponentPairId, so the argument must be a component pair id; the filter
    /// runs only when the result is enumerated.
    /// </summary>
    public IEnumerable<GeomDiffResult> GetAllInComponent(Guid componentPairId)
    {
        return _context.GeomDiffResults.Where(x => x.OwnerComponentPairId == componentPairId);
    }
}

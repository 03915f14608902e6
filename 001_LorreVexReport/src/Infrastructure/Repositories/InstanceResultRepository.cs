/*
 * Persists InstanceResult entities in ReportContext and finds one either by id or by the instance
 * pair it belongs to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain.Compare.InstanceResultAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories;

public class InstanceResultRepository : IInstanceResultRepository
{
    private readonly ReportContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public InstanceResultRepository(ReportContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public InstanceResult Add(InstanceResult instanceResult)
    {
        return _context.InstanceResults.Add(instanceResult).Entity;
    }

    public void BulkInsert(IEnumerable<InstanceResult> instanceResults)
    {
        _context.BulkInsert(instanceResults);
    }

    /// <summary>
    /// The ValueTask from FindAsync is passed straight through, so callers should await it only
    /// once; the result is null when the id is unknown.
    /// </summary>
    public ValueTask<InstanceResult> GetAsync(Guid id)
    {
        return _context.InstanceResults.FindAsync(id);
    }

    /// <summary>
    /// This expects a result to exist: First throws InvalidOperationException when none matches,
    /// and with duplicates the one returned is unspecified.
    /// </summary>
    public InstanceResult GetByInstancePair(Guid instancePairId)
    {
        return _context.InstanceResults.First(x => x.InstancePairId == instancePairId);
    }
}

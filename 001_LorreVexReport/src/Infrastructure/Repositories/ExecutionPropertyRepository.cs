/*
 * Stages ExecutionProperty entities in ReportContext, singly or in bulk, and reads them back by id
 * or by configurator file, with UnitOfWork exposing that same context for saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain;
using LorreVex.Report.Domain.Information.ExecutionPropertyAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Report.Infrastructure.Repositories;

public class ExecutionPropertyRepository : IExecutionPropertyRepository
{
    private readonly ReportContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public ExecutionPropertyRepository(ReportContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public ValueTask<ExecutionProperty> GetAsync(Guid id)
    {
        return _context.ExecutionProperties.FindAsync(id);
    }

    /// <summary>
    /// The returned object is the same instance passed in, now tracked in the Added state until
    /// SaveChanges runs.
    /// </summary>
    public ExecutionProperty Add(ExecutionProperty executionProperty)
    {
        return _context.ExecutionProperties.Add(executionProperty).Entity;
    }

    public void BulkInsert(IEnumerable<ExecutionProperty> executionPropertys)
    {
        _context.BulkInsert(executionPropertys);
    }

    /// <summary>
    /// Because the result is typed as IEnumerable, any further LINQ a caller chains on it runs in
    /// memory after every matching row has been loaded.
    /// </summary>
    public IEnumerable<ExecutionProperty> GetAllInConfiguratorFile(Guid configuratorFileId)
    {
        return _context.ExecutionProperties.Where(x => x.ConfiguratorFileId == configuratorFileId);
    }
}

/*
 * Adds GroupingResult entities to ReportContext and queries them by id or by configurator file;
 * pending additions are written through UnitOfWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain.Mapping.GroupingResultAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories;

public class GroupingResultRepository : IGroupingResultRepository
{
    private readonly ReportContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public GroupingResultRepository(ReportContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    /// <summary>
    /// Only marks the entity as Added in the context; no insert happens until SaveChanges on
    /// UnitOfWork.
    /// </summary>
    public GroupingResult Add(GroupingResult groupingResult)
    {
        return _context.GroupingResults.Add(groupingResult).Entity;
    }

    public void BulkInsert(IEnumerable<GroupingResult> groupingResults)
    {
        _context.BulkInsert(groupingResults);
    }

    public ValueTask<GroupingResult> GetAsync(Guid id)
    {
        return _context.GroupingResults.FindAsync(id);
    }

    /// <summary>
    /// This is a deferred database query, so enumerating it twice runs it twice, and an unknown
    /// file id yields no items rather than null.
    /// </summary>
    public IEnumerable<GroupingResult> GetAllInConfiguratorFile(Guid configuratorFileId)
    {
        return _context.GroupingResults.Where(x => x.ConfiguratorFileId == configuratorFileId);
    }
}

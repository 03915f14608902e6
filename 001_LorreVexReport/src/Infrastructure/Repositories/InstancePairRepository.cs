/*
 * Stores InstancePair entities in ReportContext and lists, for a configurator file, only those
 * pairs that link two instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain.Mapping.InstancePairAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories;

public class InstancePairRepository : IInstancePairRepository
{
    private readonly ReportContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public InstancePairRepository(ReportContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public InstancePair Add(InstancePair instancePair)
    {
        return _context.InstancePairs.Add(instancePair).Entity;
    }

    public void BulkInsert(IEnumerable<InstancePair> instancePairs)
    {
        _context.BulkInsert(instancePairs);
    }

    public ValueTask<InstancePair> GetAsync(Guid id)
    {
        return _context.InstancePairs.FindAsync(id);
    }

    /// <summary>
    /// A pair is kept only when both instance ids are set; for example, of three pairs in the file
    /// where one has SecondInstanceId null, two are returned, and the query runs on enumeration.
    /// </summary>
    public IEnumerable<InstancePair> GetAllPairInConfiguratorFile(Guid configuratorFileId)
    {
        return _context.InstancePairs.Where(x => x.ConfiguratorFileId == configuratorFileId && x.FirstInstanceId != null && x.SecondInstanceId != null);
    }
}

/*
 * Persists ComponentPair entities via ReportContext and reads them back by key or by configurator
 * file, with the context doubling as the unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain.Mapping.ComponentPairAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories
{
    public class ComponentPairRepository : IComponentPairRepository
    {
        private readonly ReportContext _context;

        public IUnitOfWork UnitOfWork => _context;

        public ComponentPairRepository(ReportContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public ValueTask<ComponentPair?> GetAsync(Guid id)
        {
            return _context.ComponentPairs.FindAsync(id);
        }

        public ComponentPair Add(ComponentPair componentPair)
        {
            return _context.ComponentPairs.Add(componentPair).Entity;
        }

        public void BulkInsert(IEnumerable<ComponentPair> componentPairs)
        {
            _context.BulkInsert(componentPairs);
        }

        /// <summary>
        /// Returns only pairs where both sides are set; a pair missing either the first or the
        /// second component id is excluded, and the query runs only when the caller enumerates it.
        /// </summary>
        public IEnumerable<ComponentPair> GetAllPairInConfiguratorFile(Guid configuratorFileId)
        {
            return _context.ComponentPairs.Where(x =>
                x.ConfiguratorFileId == configuratorFileId &&
                x.FirstComponentId != null && x.SecondComponentId != null);
        }
    }
}

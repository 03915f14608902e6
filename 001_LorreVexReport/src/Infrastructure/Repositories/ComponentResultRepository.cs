/*
 * Writes ComponentResult entities through ReportContext and reads them by key or by the component
 * pair they belong to, sharing the context as the unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain.Compare.ComponentResultAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories
{
    public class ComponentResultRepository : IComponentResultRepository
    {
        private readonly ReportContext _context;

        public IUnitOfWork UnitOfWork => _context;

        public ComponentResultRepository(ReportContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public ComponentResult Add(ComponentResult componentResult)
        {
            return _context.ComponentResults.Add(componentResult).Entity;
        }

        public void BulkInsert(IEnumerable<ComponentResult> componentResults)
        {
            _context.BulkInsert(componentResults);
        }

        public ValueTask<ComponentResult?> GetAsync(Guid id)
        {
            return _context.ComponentResults.FindAsync(id);
        }

        /// <summary>
        /// Expects a result to exist for the pair: First throws InvalidOperationException when none
        /// matches, and with several matches and no ordering it returns whichever row the database
        /// yields first.
        /// </summary>
        public ComponentResult GetByComponentPair(Guid componentPairId)
        {
            return _context.ComponentResults.First(x => x.ComponentPairId == componentPairId);
        }
    }
}

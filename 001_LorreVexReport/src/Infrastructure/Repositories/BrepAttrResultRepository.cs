/*
 * Stores and reads BrepAttrResult entities through the shared ReportContext. That context is also
 * the unit of work whose save persists anything passed to Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain.Compare.BrepAttrResultAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories
{
    public class BrepAttrResultRepository : IBrepAttrResultRepository
    {
        private readonly ReportContext _context;

        public IUnitOfWork UnitOfWork => _context;

        public BrepAttrResultRepository(ReportContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }
        
        public BrepAttrResult Add(BrepAttrResult brepAttrResult)
        {
            return _context.BrepAttrResults.Add(brepAttrResult).Entity;
        }

        public void BulkInsert(IEnumerable<BrepAttrResult> brepAttrResults)
        {
            _context.BulkInsert(brepAttrResults);
        }

        public ValueTask<BrepAttrResult?> GetAsync(Guid id)
        {
            return _context.BrepAttrResults.FindAsync(id);
        }
        
        /// <summary>
        /// Filters on the owning component pair id; the query is deferred and runs against the
        /// database only when enumerated, so the context must still be alive at that point.
        /// </summary>
        public IEnumerable<BrepAttrResult> GetAllInComponent(Guid componentPairId)
        {
            return _context.BrepAttrResults.Where(x => x.OwnerComponentPairId == componentPairId);
        }
    }
}

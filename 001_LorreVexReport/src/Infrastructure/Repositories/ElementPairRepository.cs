/*
 * Stores ElementPair entities through ReportContext and reads back the fully matched pairs
 * belonging to one component pair, using the context as the unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain.Mapping.ElementPairAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories
{
    public class ElementPairRepository : IElementPairRepository
    {
        private readonly ReportContext _context;
        public IUnitOfWork UnitOfWork => _context;

        public ElementPairRepository(ReportContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public ElementPair Add(ElementPair elementPair)
        {
            return _context.ElementPairs.Add(elementPair).Entity;
        }

        public void BulkInsert(IEnumerable<ElementPair> elementPairs)
        {
            _context.BulkInsert(elementPairs);
        }

        public ValueTask<ElementPair?> GetAsync(Guid id)
        {
            return _context.ElementPairs.FindAsync(id);
        }

        /// <summary>
        /// Both element ids must be non-null, so a pair whose first or second element is missing is
        /// dropped; the filter is translated to SQL and runs only when the caller enumerates.
        /// </summary>
        public IEnumerable<ElementPair> GetAllPairInComponent(Guid componentPairId)
        {
            return _context.ElementPairs.Where(x => x.OwnerComponentPairId == componentPairId 
                                                    && x.FirstElementId != null && x.SecondElementId != null);
        }
    }
}

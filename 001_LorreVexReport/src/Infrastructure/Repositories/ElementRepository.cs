/*
 * Adds, bulk-loads and reads Element entities through the injected ReportContext, exposing that
 * context as the unit of work that commits them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain.ComparableModel.ElementAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories
{
    public class ElementRepository : IElementRepository
    {
        private readonly ReportContext _context;
        public IUnitOfWork UnitOfWork => _context;

        public ElementRepository(ReportContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public Element Add(Element element)
        {
            return _context.Elements.Add(element).Entity;

        }

        public void BulkInsert(IEnumerable<Element> elements)
        {
            _context.BulkInsert(elements);
        }

        public ValueTask<Element?> GetAsync(Guid id)
        {
            return _context.Elements.FindAsync(id);
        }

        /// <summary>
        /// Matches on OwnerComponentId; because the query is returned as IEnumerable, any further
        /// LINQ the caller chains runs in memory after all matching elements have loaded.
        /// </summary>
        public IEnumerable<Element> GetAllInComponent(Guid compoId)
        {
            return _context.Elements.Where(x => x.OwnerComponentId == compoId);
        }
    }
}

/*
 * Adds, bulk-loads and reads Component entities through the injected ReportContext, which is also
 * returned as the unit of work for saving them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain.ComparableModel.ComponentAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Report.Infrastructure.Repositories
{
    public class ComponentRepository : IComponentRepository
    {
        private readonly ReportContext _context;

        public IUnitOfWork UnitOfWork => _context;

        public ComponentRepository(ReportContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public Component Add(Component component)
        {
            return _context.Components.Add(component).Entity;
        }
        
        
        public void BulkInsert(IEnumerable<Component> components)
        {
            _context.BulkInsert(components);
        }

        /// <summary>
        /// FindAsync returns an already tracked instance without a database round trip when one
        /// with this id is loaded, otherwise queries the database, and yields null when none
        /// exists.
        /// </summary>
        public ValueTask<Component?> GetAsync(Guid id)
        {
            return _context.Components.FindAsync(id);
        }

        public IEnumerable<Component> GetAllInModel(Guid modelId)
        {
            return _context.Components.Where(x => x.ModelId == modelId);
        }
    }
}

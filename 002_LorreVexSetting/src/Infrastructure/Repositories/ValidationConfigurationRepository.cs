/*
 * Adds, loads and marks ValidationConfiguration entities as changed through the EF Core
 * SettingContext, which also serves as the unit of work. These calls only touch tracked state, and
 * nothing is written until the caller saves through UnitOfWork.
 */
using LorreVex.Setting.Domain.ValidationConfigurationAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading.Tasks;

namespace LorreVex.Setting.Infrastructure.Repositories
{
    public class ValidationConfigurationRepository : IValidationConfigurationRepository
    {
        private readonly SettingContext _context;

        public IUnitOfWork UnitOfWork
        {
            get
            {
                return _context;
            }
        }

        public ValidationConfigurationRepository(SettingContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public ValidationConfiguration Add(ValidationConfiguration configration)
        {
            return _context.ValidationConfigurations.Add(configration).Entity;
        }

        public ValueTask<ValidationConfiguration?> GetAsync(Guid id)
        {
            // FindAsync returns an already tracked entity without querying and yields null when
            // the id is not found.
            return _context.ValidationConfigurations.FindAsync(id);
        }

        public void Update(ValidationConfiguration configuration)
        {
            // Marking the entry Modified makes the next save write every mapped property of the
            // entity, and it attaches the entity if it is not already tracked.
            _context.Entry(configuration).State = EntityState.Modified;
        }
    }
}

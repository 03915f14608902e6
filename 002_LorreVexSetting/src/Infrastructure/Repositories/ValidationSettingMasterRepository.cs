/*
 * Adds, loads and marks ValidationSettingMaster entities as changed through the EF Core
 * SettingContext, which also serves as the unit of work. These calls only touch tracked state, and
 * nothing is written until the caller saves through UnitOfWork.
 */
using LorreVex.Setting.Domain.ValidationSettingMasterAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;
using System;
using System.Threading.Tasks;

namespace LorreVex.Setting.Infrastructure.Repositories
{
    public class ValidationSettingMasterRepository : IValidationSettingMasterRepository
    {
        private readonly SettingContext _context;

        public IUnitOfWork UnitOfWork
        {
            get
            {
                return _context;
            }
        }

        public ValidationSettingMasterRepository(SettingContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public ValidationSettingMaster Add(ValidationSettingMaster master)
        {
            return _context.ValidationSettingMasters.Add(master).Entity;
        }

        public ValueTask<ValidationSettingMaster?> GetAsync(Guid id)
        {
            // FindAsync returns an already tracked master without querying and yields null when no
            // master has this id.
            return _context.ValidationSettingMasters.FindAsync(id);
        }

        public void Update(ValidationSettingMaster master)
        {
            // The whole entity is flagged Modified, so all mapped properties are written on the
            // next save, and an untracked entity is attached first.
            _context.Entry(master).State = EntityState.Modified;
        }
    }
}

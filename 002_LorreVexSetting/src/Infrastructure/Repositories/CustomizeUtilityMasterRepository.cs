/*
 * Thin EF Core wrapper for CustomizeUtilityMaster. Add and Update only set tracking state in the
 * shared context, and GetAsync uses FindAsync, which checks tracked entities before querying and
 * yields null when nothing matches.
 */
using LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class CustomizeUtilityMasterRepository : ICustomizeUtilityMasterRepository
{
    private readonly SettingContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public CustomizeUtilityMasterRepository(SettingContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public CustomizeUtilityMaster Add(CustomizeUtilityMaster master)
    {
        return _context.CustomizeUtilityMasters.Add(master).Entity;
    }

    public ValueTask<CustomizeUtilityMaster?> GetAsync(Guid id)
    {
        return _context.CustomizeUtilityMasters.FindAsync(id);
    }

    public void Update(CustomizeUtilityMaster master)
    {
        // Marks every property as modified, so the whole row is written at the next save.
        _context.Entry(master).State = EntityState.Modified;
    }
}

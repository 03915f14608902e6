/*
 * Persists ParameterFileMaster aggregates through the injected SettingContext acting as the unit
 * of work; Add and Update only set change tracking state, and GetAsync checks tracked entities
 * before querying by key, yielding null when none matches.
 */
using LorreVex.Setting.Domain.ParameterFileMasterAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class ParameterFileMasterRepository : IParameterFileMasterRepository
{
    private readonly SettingContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public ParameterFileMasterRepository(SettingContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public ParameterFileMaster Add(ParameterFileMaster master)
    {
        return _context.ParameterFileMasters.Add(master).Entity;
    }

    public ValueTask<ParameterFileMaster> GetAsync(Guid id)
    {
        return _context.ParameterFileMasters.FindAsync(id);
    }

    public void Update(ParameterFileMaster master)
    {
        // Setting Modified attaches the master if it is detached and marks every property for
        // update.
        _context.Entry(master).State = EntityState.Modified;
    }
}

/*
 * Persists ExtractionSettingMaster aggregates through the injected SettingContext, which also
 * serves as the unit of work; Add and Update only change tracking state, so nothing is written
 * until the unit of work is saved.
 */
using LorreVex.Setting.Domain.ExtractionSettingMasterAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class ExtractionSettingMasterRepository : IExtractionSettingMasterRepository
{
    private readonly SettingContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public ExtractionSettingMasterRepository(SettingContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public ExtractionSettingMaster Add(ExtractionSettingMaster master)
    {
        return _context.ExtractionSettingMasters.Add(master).Entity;
    }

    public ValueTask<ExtractionSettingMaster> GetAsync(Guid id)
    {
        // FindAsync looks among tracked entities before querying by key and yields null when none
        // exists.
        return _context.ExtractionSettingMasters.FindAsync(id);
    }

    public void Update(ExtractionSettingMaster master)
    {
        _context.Entry(master).State = EntityState.Modified;
    }
}

/*
 * Persists Logic aggregates through the injected SettingContext, which doubles as the unit of
 * work; Add and Update only adjust change tracking until the unit of work is saved.
 */
using System.Linq.Expressions;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class LogicRepository : ILogicRepository
{
    private readonly SettingContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public LogicRepository(SettingContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public Logic Add(Logic logic)
    {
        return _context.Logics.Add(logic).Entity;
    }

    public async Task<IEnumerable<Logic>> FindAsync(LogicCategory logicCategory, ValueType targetType)
    {
        // Every Logic is loaded first and the category and target type filter runs in memory, so
        // an empty result still costs a full read.
        var logics = await _context.Logics.ToListAsync();
        return logics.Where(x => x.Category == logicCategory && x.TargetType == targetType);
    }

    public ValueTask<Logic> GetAsync(Guid id)
    {
        return _context.Logics.FindAsync(id);
    }

    public void Update(Logic logic)
    {
        _context.Entry(logic).State = EntityState.Modified;
    }
}

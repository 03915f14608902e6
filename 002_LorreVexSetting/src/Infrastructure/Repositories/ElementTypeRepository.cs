/*
 * Manages ElementType entities in SettingContext; reads load the whole table and filter or
 * aggregate in memory, and changes wait for a save through UnitOfWork.
 */
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class ElementTypeRepository : IElementTypeRepository
{
    private readonly SettingContext _context;

    #region IRepository implementation

    public IUnitOfWork UnitOfWork => _context;
    #endregion

    public ElementTypeRepository(SettingContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }


    public ElementType Add(ElementType type)
    {
        return _context.ElementTypes.Add(type).Entity;
    }

    public async Task<ElementType?> GetByKeyAsync(string key)
    {
        var types = await _context.ElementTypes.ToArrayAsync();

        // Matching happens in memory on Key.Value after every type is loaded; SingleOrDefault
        // throws if two types share a key.
        return types.SingleOrDefault(x => x.Key.Value == key);
    }

    public void Update(ElementType type)
    {
        _context.Entry(type).State = EntityState.Modified;
    }

    public async Task<int> GetNextIndexAsync()
    {
        var types = await _context.ElementTypes.ToListAsync();

        // One past the highest Index, or 1 when there are no types; indexes 1 and 3 give 4.
        return types.Select(x => x.Index).DefaultIfEmpty(0).Max() + 1;
    }

    public async Task<IEnumerable<ElementType>> GetAll()
    {
        return await _context.ElementTypes.ToListAsync();
    }

    public void Clear()
    {
        // Every element type is marked for deletion, and the rows go only when the context is
        // saved.
        _context.ElementTypes.RemoveRange(_context.ElementTypes);
    }
}

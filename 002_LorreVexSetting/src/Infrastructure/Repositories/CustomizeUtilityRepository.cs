/*
 * Stages CustomizeUtility entities in SettingContext, which also serves as UnitOfWork, so nothing
 * reaches the database until the caller saves through it.
 */
using LorreVex.Setting.Domain.CustomizeUtilityAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class CustomizeUtilityRepository : ICustomizeUtilityRepository
{
    private readonly SettingContext _context;

    #region IRepository implementation

    public IUnitOfWork UnitOfWork => _context;
    #endregion

    public CustomizeUtilityRepository(SettingContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public CustomizeUtility Add(CustomizeUtility customizeUtility)
    {
        return _context.CustomizeUtilities.Add(customizeUtility).Entity;
    }

    /// <summary>
    /// FindAsync searches by primary key and returns an instance the context already tracks without
    /// querying again.
    /// </summary>
    public ValueTask<CustomizeUtility?> GetAsync(Guid id)
    {
        return _context.CustomizeUtilities.FindAsync(id);
    }

    /// <summary>
    /// Matches on DraftId instead of the key and returns the first match, or null when the draft
    /// has none.
    /// </summary>
    public Task<CustomizeUtility?> Find(Guid draftId)
    {
        return _context.CustomizeUtilities.FirstOrDefaultAsync(x => x.DraftId == draftId);
    }

    /// <summary>
    /// Setting the state to Modified attaches an untracked entity and flags every property, so the
    /// next save writes the whole row.
    /// </summary>
    public void Update(CustomizeUtility setting)
    {
        _context.Entry(setting).State = EntityState.Modified;
    }
}

/*
 * Persists ParameterFile aggregates through the injected SettingContext acting as the unit of
 * work; writes are only tracked until it is saved.
 */
using LorreVex.Setting.Domain.ParameterFileAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class ParameterFileRepository : IParameterFileRepository
{
    private readonly SettingContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public ParameterFileRepository(SettingContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public ParameterFile Add(ParameterFile ParameterFile)
    {
        return _context.ParameterFiles.Add(ParameterFile).Entity;
    }

    public ValueTask<ParameterFile> GetAsync(Guid id)
    {
        return _context.ParameterFiles.FindAsync(id);
    }

    public IEnumerable<ParameterFile> GetAllByDraft(Guid draftId)
    {
        // Returns a deferred query: each enumeration reads the draft's files again, sorted by
        // Order ascending, and a draft with no files yields an empty sequence.
        return _context.ParameterFiles.Where(x => x.DraftId == draftId).OrderBy(x => x.Order);
    }

    public void Update(ParameterFile setting)
    {
        _context.Entry(setting).State = EntityState.Modified;
    }
}

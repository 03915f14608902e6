/*
 * Persists Draft aggregates in SettingContext, exposed as UnitOfWork. On each Add or Update, the
 * draft's configuration domain events are handed to IEventRepository before the draft itself is
 * staged.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class DraftRepository : IDraftRepository
{
    private readonly SettingContext _context;
    private readonly IEventRepository _eventRepository;

    #region IRepository implementation

    public IUnitOfWork UnitOfWork => _context;
    #endregion

    public DraftRepository(SettingContext context, IEventRepository eventRepository)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _eventRepository = eventRepository ?? throw new ArgumentNullException(nameof(eventRepository));
    }

    public Draft Add(Draft draft)
    {
        // Only events implementing IConfigurationDomainEvent become EventEntity records, and
        // others are skipped; because of the is-filter, the as-cast never yields null.
        var events = draft.DomainEvents.Where(x => x is IConfigurationDomainEvent).Select(x => new EventEntity(x as IConfigurationDomainEvent));
        _eventRepository.AddEvents(events);
        // The draft is only staged here, and it is written when the context is saved.
        return _context.Drafts.Add(draft).Entity;
    }

    public ValueTask<Draft?> GetAsync(Guid id)
    {
        return _context.Drafts.FindAsync(id);
    }

    public void Update(Draft draft)
    {
        var events = draft.DomainEvents.Where(x => x is IConfigurationDomainEvent).Select(x => new EventEntity(x as IConfigurationDomainEvent));
        _eventRepository.AddEvents(events);

        // Marking the entry Modified attaches the draft if it is untracked and flags all its
        // properties for the next save.
        _context.Entry(draft).State = EntityState.Modified;
    }
}

/*
 * Keeps a draft's ordered event history and its current position in step: appending events
 * discards stored events past the current sequence and advances the draft's current sequence,
 * while the lookups step through sequence numbers from any starting point. Writes are only tracked
 * in the SettingContext until it is saved.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Infrastructure.EntityConfigurations;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class EventRepository : IEventRepository
{
    private readonly SettingContext _context;
    private readonly ILogger<EventRepository> _logger;

    public EventRepository(SettingContext context, ILogger<EventRepository> logger)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public void AddEvents(IEnumerable<EventEntity> events)
    {
        // An empty batch changes nothing, not even the draft's position.
        if (!events.Any()) return;
        
        var lastEvent = events.Last();
        // The last event's draft decides the position; if no draft matches, the events are still
        // queued but nothing is removed.
        var draft = _context.Drafts.FirstOrDefault(x => x.Id == lastEvent.DraftId);
        if (draft != null)
        {
            // Sequence 1 is never removed. Example: current sequence 3 with stored 1 to 5 and new
            // events 4 and 5 queues removal of the stored 4 and 5, and the new ones take their
            // place.
            var subsequentEvents = _context.Events
                .Where(x => x.MasterId == draft.MasterId && x.DraftId == draft.Id && x.Sequence > 1 &&
                            x.Sequence > draft.CurrentSequence);
            if (subsequentEvents.Any()) _context.Events.RemoveRange(subsequentEvents);

            // Only a later last sequence moves the position forward; otherwise the position stays
            // put and a warning is logged.
            if (lastEvent.Sequence > draft.CurrentSequence)
            {
                draft.CurrentSequence = lastEvent.Sequence;
                _context.Entry(draft).State = EntityState.Modified;
            }
            else
            {
                _logger.LogWarning("Added some events before the current sequence.");
            }
        }

        _context.Events.AddRange(events);
    }

    public EventEntity GetEvent(Guid draftId, int sequence)
    {
        var draft = _context.Drafts.Find(draftId);
        return _context.Events.FirstOrDefault(x => x.DraftId == draftId && x.Sequence == sequence);
    }

    public int GetCurrentSequence(Guid draftId)
    {
        var draft = _context.Drafts.Find(draftId);
        return draft.CurrentSequence;
    }

    public int GetLatestSequence(Guid draftId)
    {
        var draft = _context.Drafts.Find(draftId);
        return draft.EventSequence;
    }

    public int? GetNextSequence(Guid draftId, int? fromSequence = null)
    {
        var sequence = fromSequence ?? GetCurrentSequence(draftId);
        // Returns the smallest stored sequence above the start, or null past the end; with
        // sequences 1, 2, 5 and start 2 the result is 5, and GetPrevSequence gives 1.
        var nextEvent = _context.Events.Where(x => x.DraftId == draftId).OrderBy(x => x.Sequence)
            .FirstOrDefault(x => x.Sequence > sequence);
        return nextEvent?.Sequence;
    }

    public int? GetPrevSequence(Guid draftId, int? fromSequence = null)
    {
        var sequence = fromSequence ?? GetCurrentSequence(draftId);
        var prevEvent = _context.Events.Where(x => x.DraftId == draftId).OrderByDescending(x => x.Sequence)
            .FirstOrDefault(x => x.Sequence < sequence);
        return prevEvent?.Sequence;
    }
}

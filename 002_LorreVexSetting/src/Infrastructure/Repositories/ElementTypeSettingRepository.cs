/*
 * Stores ElementTypeSetting changes as configuration events and per-revision snapshots rather than
 * a tracked setting row. Add and Update hand all domain events to IEventRepository, then write a
 * snapshot at the events' base revision plus one. Update and UndoRedo replace an existing snapshot
 * matched by draft, revision and element type. Lookups go through IRepositoryHelper, and all
 * changes sit in SettingContext until saved.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using LorreVex.Setting.Infrastructure.EntityConfigurations;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class ElementTypeSettingRepository : IElementTypeSettingRepository
{
    private readonly SettingContext _context;
    private readonly IRepositoryHelper _helper;
    private readonly IEventRepository _eventRepository;

    #region IRepository implementation

    public IUnitOfWork UnitOfWork => _context;
    #endregion

    public ElementTypeSettingRepository(SettingContext context, IRepositoryHelper helper, IEventRepository eventRepository)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _helper = helper ?? throw new ArgumentNullException(nameof(helper));
        _eventRepository = eventRepository ?? throw new ArgumentNullException(nameof(eventRepository));
    }

    public ElementTypeSetting Add(ElementTypeSetting setting)
    {
        // Each domain event must implement IConfigurationDomainEvent, or enumerating the cast
        // sequence throws InvalidCastException.
        var events = setting.DomainEvents.Cast<IConfigurationDomainEvent>();

        _eventRepository.AddEvents(events.Select(x => new EventEntity(x)));

        // An empty event list stages no snapshot, and the setting is returned untouched without
        // being added to the context.
        if (events.Any())
        {
            var first = events.First();
            var last = events.Last();

            // A batch whose first and last events share a base revision yields one snapshot, for
            // example base revision 2 is stored as revision 3.
            if (first.BaseRevision == last.BaseRevision)
            {
                var snapshot = setting.MakeSnapshot();
                _context.ElementTypeSettingSnapshots.Add(new ElementTypeSettingSnapshotEntity(last.MasterId, last.DraftId, last.BaseRevision + 1, snapshot));
            }
            else
            {
                // Events require recalculation of element type setting. This is not supported.
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }

        return setting;
    }

    /// <summary>
    /// The lookup is delegated to the helper, with null passed as its third argument.
    /// </summary>
    public ValueTask<ElementTypeSetting?> Find(Guid draftId, string typeKey)
    {
        return _helper.FindElementTypeSetting(draftId, typeKey, null);
    }

    public void Update(ElementTypeSetting setting)
    {
        var events = setting.DomainEvents.Cast<IConfigurationDomainEvent>();

        _eventRepository.AddEvents(events.Select(x => new EventEntity(x)));

        if (events.Any())
        {
            var first = events.First();
            var last = events.Last();

            if (first.BaseRevision == last.BaseRevision)
            {
                // The lookup queries the database, so a snapshot added earlier in this unit of
                // work but still unsaved is not matched.
                var snapshotEntity = _context.ElementTypeSettingSnapshots.FirstOrDefault(x => x.DraftId == last.DraftId && x.Revision == last.BaseRevision + 1 && x.ElementType == last.ElementType);

                // If there is no snapshot, add it.
                if (snapshotEntity == null)
                {
                    var snapshot = setting.MakeSnapshot();
                    _context.ElementTypeSettingSnapshots.Add(new ElementTypeSettingSnapshotEntity(last.MasterId, last.DraftId, last.BaseRevision + 1, snapshot));
                }
                else
                {
                    // The matched row keeps its key and receives fresh snapshot content, flagged
                    // Modified for the next save.
                    snapshotEntity.Snapshot = setting.MakeSnapshot();
                    _context.Entry(snapshotEntity).State = EntityState.Modified;
                }
            }
            else
            {
                // Events require recalculation of element type setting. This is not supported.
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }
    }

    public void UndoRedo(ElementTypeSetting setting, EventEntity eventEntity, int revision)
    {
        // Looks for the snapshot at revision + 1, so revision 0 targets snapshot 1; when no
        // snapshot matches, the call does nothing.
        var snapshotEntity = _context.ElementTypeSettingSnapshots.FirstOrDefault(x => x.DraftId == eventEntity.DraftId && x.Revision == revision + 1 && x.ElementType == eventEntity.ElementType);

        if (snapshotEntity != null)
        {
            snapshotEntity.Snapshot = setting.MakeSnapshot();
            _context.Entry(snapshotEntity).State = EntityState.Modified;
        }
    }
}

/*
 * Saves grouping settings as their domain events plus one snapshot per draft revision, element
 * type and property. Add and Update first hand the setting's events to the event repository, which
 * moves the draft's position, then store the setting's snapshot under the revision that follows
 * the events' base revision. UndoRedo rewrites an existing snapshot after the history has been
 * stepped, and loading is delegated to the repository helper.
 */
using System.Linq.Expressions;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Infrastructure.EntityConfigurations;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class GroupingSettingRepository : IGroupingSettingRepository
{
    private readonly SettingContext _context;
    private readonly IRepositoryHelper _helper;
    private readonly IEventRepository _eventRepository;

    public IUnitOfWork UnitOfWork => _context;

    public GroupingSettingRepository(SettingContext context, IRepositoryHelper helper, IEventRepository eventRepository)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _helper = helper ?? throw new ArgumentNullException(nameof(helper));
        _eventRepository = eventRepository ?? throw new ArgumentNullException(nameof(eventRepository));
    }

    public GroupingSetting Add(GroupingSetting setting)
    {
        // Cast is deferred, so an event that is not a configuration event throws when the sequence
        // is first enumerated, inside AddEvents.
        var domainEvents = setting.DomainEvents.Cast<IConfigurationDomainEvent>();
        _eventRepository.AddEvents(domainEvents.Select(x => new EventEntity(x)));

        if (domainEvents.Any())
        {
            var firstEvent = domainEvents.First();
            var lastEvent = domainEvents.Last();
            // Only the first and last events are compared; a batch spanning revisions throws,
            // after its events were already queued with the event repository.
            if (firstEvent.BaseRevision == lastEvent.BaseRevision)
            {
                // Example: events on base revision 4 produce a snapshot stored as revision 5,
                // tagged with the last event's master and draft.
                _context.GroupingSettingSnapshots.Add(
                    new GroupingSettingSnapshotEntity(lastEvent.MasterId, lastEvent.DraftId, lastEvent.BaseRevision + 1,
                        setting.MakeSnapshot()));
            }
            else
            {
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }

        return setting;
    }

    public ValueTask<GroupingSetting> Find(Guid draftId, string typeKey, string propertyKey)
    {
        return _helper.FindGroupingSetting(draftId, typeKey, propertyKey);
    }

    public void Update(GroupingSetting setting)
    {
        var domainEvents = setting.DomainEvents.Cast<IConfigurationDomainEvent>();
        _eventRepository.AddEvents(domainEvents.Select(x => new EventEntity(x)));

        if (domainEvents.Any())
        {
            var firstEvent = domainEvents.First();
            var lastEvent = domainEvents.Last();
            if (firstEvent.BaseRevision == lastEvent.BaseRevision)
            {
                // Unlike Add, an existing snapshot for the same draft, next revision, element type
                // and property is overwritten in place rather than added again.
                var currentSnapshot = _context.GroupingSettingSnapshots.FirstOrDefault(x =>
                    x.DraftId == lastEvent.DraftId &&
                    x.Revision == lastEvent.BaseRevision + 1 &&
                    x.ElementType == lastEvent.ElementType &&
                    x.Property == lastEvent.Property);
                if (currentSnapshot == null)
                {
                    _context.GroupingSettingSnapshots.Add(
                        new GroupingSettingSnapshotEntity(lastEvent.MasterId, lastEvent.DraftId,
                            lastEvent.BaseRevision + 1, setting.MakeSnapshot()));
                }
                else
                {
                    currentSnapshot.Snapshot = setting.MakeSnapshot();
                    _context.Entry(currentSnapshot).State = EntityState.Modified;
                }
            }
            else
            {
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }
    }

    public void UndoRedo(GroupingSetting setting, EventEntity eventEntity, int revision)
    {
        // The snapshot is matched through the given revision plus one and the event's draft,
        // element type and property; if none exists nothing is written, and no event is added
        // here.
        var currentSnapshot = _context.GroupingSettingSnapshots.FirstOrDefault(x =>
            x.DraftId == eventEntity.DraftId &&
            x.Revision == revision + 1 &&
            x.ElementType == eventEntity.ElementType &&
            x.Property == eventEntity.Property);
        if (currentSnapshot != null)
        {
            currentSnapshot.Snapshot = setting.MakeSnapshot();
            _context.Entry(currentSnapshot).State = EntityState.Modified;
        }
    }
}

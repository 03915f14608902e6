/*
 * Saves mapping settings as their domain events together with one snapshot per draft revision,
 * element type and property. Add and Update pass the setting's events to the event repository,
 * which replaces history past the draft's current sequence, and then keep the setting's snapshot
 * under the revision after the events' base revision. UndoRedo refreshes an existing snapshot once
 * the history has been stepped, and lookup goes through the repository helper.
 */
using System.Linq.Expressions;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using LorreVex.Setting.Infrastructure.EntityConfigurations;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class MappingSettingRepository : IMappingSettingRepository
{
    private readonly SettingContext _context;
    private readonly IRepositoryHelper _helper;
    private readonly IEventRepository _eventRepository;

    public IUnitOfWork UnitOfWork => _context;

    public MappingSettingRepository(SettingContext context, IRepositoryHelper helper, IEventRepository eventRepository)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _helper = helper ?? throw new ArgumentNullException(nameof(helper));
        _eventRepository = eventRepository ?? throw new ArgumentNullException(nameof(eventRepository));
    }

    public MappingSetting Add(MappingSetting setting)
    {
        // Cast and Select are deferred, so a non-configuration event raises InvalidCastException
        // during AddEvents, and an empty list skips both events and snapshot.
        var domainEvents = setting.DomainEvents.Cast<IConfigurationDomainEvent>();
        _eventRepository.AddEvents(domainEvents.Select(x => new EventEntity(x)));

        if (domainEvents.Any())
        {
            var firstEvent = domainEvents.First();
            var lastEvent = domainEvents.Last();
            // Only the first and last events are compared; if they differ the method throws,
            // though the events are already queued in the context.
            if (firstEvent.BaseRevision == lastEvent.BaseRevision)
            {
                // Example: a batch on base revision 2 yields a snapshot numbered 3 with the last
                // event's master and draft IDs.
                _context.MappingSettingSnapshots.Add(
                    new MappingSettingSnapshotEntity(lastEvent.MasterId, lastEvent.DraftId, lastEvent.BaseRevision + 1,
                        setting.MakeSnapshot()));
            }
            else
            {
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }

        return setting;
    }

    public ValueTask<MappingSetting> Find(Guid draftId, string typeKey, string propertyKey)
    {
        return _helper.FindMappingSetting(draftId, typeKey, propertyKey);
    }

    public void Update(MappingSetting setting)
    {
        var domainEvents = setting.DomainEvents.Cast<IConfigurationDomainEvent>();
        _eventRepository.AddEvents(domainEvents.Select(x => new EventEntity(x)));

        if (domainEvents.Any())
        {
            var firstEvent = domainEvents.First();
            var lastEvent = domainEvents.Last();
            if (firstEvent.BaseRevision == lastEvent.BaseRevision)
            {
                // Looks for the snapshot of the same draft, element type and property at the next
                // revision, so repeated saves on one revision update a single row.
                var currentSnapshot = _context.MappingSettingSnapshots.FirstOrDefault(x =>
                    x.DraftId == lastEvent.DraftId &&
                    x.Revision == lastEvent.BaseRevision + 1 &&
                    x.ElementType == lastEvent.ElementType &&
                    x.Property == lastEvent.Property);
                if (currentSnapshot == null)
                {
                    _context.MappingSettingSnapshots.Add(
                        new MappingSettingSnapshotEntity(lastEvent.MasterId, lastEvent.DraftId,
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

    /// <summary>
    /// Uses the caller's revision plus one rather than an event's base revision; a missing snapshot
    /// is left missing.
    /// </summary>
    public void UndoRedo(MappingSetting setting, EventEntity eventEntity, int revision)
    {
        var currentSnapshot = _context.MappingSettingSnapshots.FirstOrDefault(x =>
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

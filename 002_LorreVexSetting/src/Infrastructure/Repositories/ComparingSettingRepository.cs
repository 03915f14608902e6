/*
 * Stores comparing settings as events plus per-revision snapshots, with each snapshot identified
 * by draft, element type and property. Add and Update hand the pending domain events to the event
 * repository before staging a snapshot at the base revision plus one. UndoRedo overwrites an
 * existing snapshot. The caller commits all staged rows through UnitOfWork.
 */
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Infrastructure.EntityConfigurations;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class ComparingSettingRepository : IComparingSettingRepository
{
    private readonly SettingContext _context;

    private readonly IRepositoryHelper _helper;

    private readonly IEventRepository _eventRepository;

    public IUnitOfWork UnitOfWork => _context;

    public ComparingSettingRepository(SettingContext context, IRepositoryHelper helper, IEventRepository eventRepository)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _helper = helper ?? throw new ArgumentNullException(nameof(helper));
        _eventRepository = eventRepository ?? throw new ArgumentNullException(nameof(eventRepository));
    }

#pragma warning disable CS0618 // クラスまたはメンバーが旧型式です
    public ComparingSetting Add(ComparingSetting setting)
    {
        // Lazily casts the domain events. Every later enumeration casts again and throws
        // InvalidCastException on an event of any other type.
        var configurationDomainEvents = setting.DomainEvents.Cast<IConfigurationDomainEvent>();
        _eventRepository.AddEvents(configurationDomainEvents.Select(x => new EventEntity(x)));

        if (configurationDomainEvents.Any())
        {
            var firstEvent = configurationDomainEvents.First();
            var lastEvent = configurationDomainEvents.Last();
            // A save may cover only one base revision. Only the first and last events are checked,
            // so base revisions 2 and 2 write revision 3, while 2 and 3 throw.
            if (firstEvent.BaseRevision == lastEvent.BaseRevision)
            {
                _context.ComparingSettingSnapshots.Add(new ComparingSettingSnapshotEntity(lastEvent.MasterId, lastEvent.DraftId, lastEvent.BaseRevision + 1, setting.MakeSnapshot()));
            }
            else
            {
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }

        return setting;
    }

    public ValueTask<ComparingSetting?> Find(Guid draftId, string typeKey, string propertyKey)
    {
        // The type and property keys go to the helper separately. This type has no combined key,
        // unlike the category filter repository.
        return _helper.FindComparingSetting(draftId, typeKey, propertyKey, null);
    }

    public void Update(ComparingSetting setting)
    {
        var configurationDomainEvents = setting.DomainEvents.Cast<IConfigurationDomainEvent>();
        _eventRepository.AddEvents(configurationDomainEvents.Select(x => new EventEntity(x)));

        if (configurationDomainEvents.Any())
        {
            var firstEvent = configurationDomainEvents.First();
            var lastEvent = configurationDomainEvents.Last();
            if (firstEvent.BaseRevision == lastEvent.BaseRevision)
            {
                // Matches the row by element type and property plus draft and the next revision.
                // It updates that row when found, so repeated saves within one revision keep a
                // single snapshot. An unsaved, only-added row is not seen by this database query.
                var entity = _context.ComparingSettingSnapshots.FirstOrDefault(x => x.DraftId == lastEvent.DraftId && x.Revision == lastEvent.BaseRevision + 1 && x.ElementType == lastEvent.ElementType && x.Property == lastEvent.Property);
                if (entity == null)
                {
                    _context.ComparingSettingSnapshots.Add(new ComparingSettingSnapshotEntity(lastEvent.MasterId, lastEvent.DraftId, lastEvent.BaseRevision + 1, setting.MakeSnapshot()));
                }
                else
                {
                    entity.Snapshot = setting.MakeSnapshot();
                    // Flags the entity as modified so EF Core writes all of its columns.
                    _context.Entry(entity).State = EntityState.Modified;
                }
            }
            else
            {
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }
    }

    public void UndoRedo(ComparingSetting setting, EventEntity eventEntity, int revision)
    {
        // Uses the given revision, not the event's base revision, to pick the row at revision plus
        // one. A missing row is silently skipped.
        var entity = _context.ComparingSettingSnapshots.FirstOrDefault(x => x.DraftId == eventEntity.DraftId && x.Revision == revision + 1 && x.ElementType == eventEntity.ElementType && x.Property == eventEntity.Property);
        if (entity != null)
        {
            entity.Snapshot = setting.MakeSnapshot();
            _context.Entry(entity).State = EntityState.Modified;
        }
    }
#pragma warning restore CS0618 // クラスまたはメンバーが旧型式です
}

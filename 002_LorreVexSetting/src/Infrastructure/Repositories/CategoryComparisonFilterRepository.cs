/*
 * Stores category comparison filters as an event log plus snapshots taken per revision. Add and
 * Update pass the aggregate's pending domain events to the event repository, then stage a snapshot
 * at the revision after the events' base revision. UndoRedo only rewrites a snapshot that already
 * exists. Nothing is saved here: changes sit in the shared context until UnitOfWork saves.
 */
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Infrastructure.EntityConfigurations;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class CategoryComparisonFilterRepository : ICategoryComparisonFilterRepository
{
    private readonly SettingContext _context;

    private readonly IRepositoryHelper _helper;

    private readonly IEventRepository _eventRepository;

    public IUnitOfWork UnitOfWork => _context;

    public CategoryComparisonFilterRepository(SettingContext context, IRepositoryHelper helper, IEventRepository eventRepository)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _helper = helper ?? throw new ArgumentNullException(nameof(helper));
        _eventRepository = eventRepository ?? throw new ArgumentNullException(nameof(eventRepository));
    }

#pragma warning disable CS0618 // クラスまたはメンバーが旧型式です
    public CategoryComparisonFilter Add(CategoryComparisonFilter setting)
    {
        // The cast is lazy, so the Select, Any, First and Last calls below each walk DomainEvents
        // again. An event that is not an IConfigurationDomainEvent throws InvalidCastException
        // during that walk.
        var configurationDomainEvents = setting.DomainEvents.Cast<IConfigurationDomainEvent>();
        _eventRepository.AddEvents(configurationDomainEvents.Select(x => new EventEntity(x)));

        // When there are no pending events, no snapshot is written. AddEvents has already run, so
        // the exception below is thrown after the events were handed over.
        if (configurationDomainEvents.Any())
        {
            var firstEvent = configurationDomainEvents.First();
            var lastEvent = configurationDomainEvents.Last();
            // Only the first and last events are compared. For example, events on base revision 4
            // give a snapshot at revision 5, while events on 4 and then 5 throw.
            if (firstEvent.BaseRevision == lastEvent.BaseRevision)
            {
                _context.CategoryComparisonFilterSnapshots.Add(new CategoryComparisonFilterSnapshotEntity(lastEvent.MasterId, lastEvent.DraftId, lastEvent.BaseRevision + 1, setting.MakeSnapshot()));
            }
            else
            {
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }

        return setting;
    }

    public ValueTask<CategoryComparisonFilter?> Find(Guid draftId, string typeKey, string category)
    {
        // Builds the unique key from the type key and category, so this finds the same filter as
        // the overload that takes the key itself.
        return _helper.FindCategoryComparisonFilter(draftId, CategoryComparisonFilter.MakeUniqueKey(typeKey, category), null);
    }

    public ValueTask<CategoryComparisonFilter?> Find(Guid draftId, string uniqueKey)
    {
        return _helper.FindCategoryComparisonFilter(draftId, uniqueKey, null);
    }

    public void Update(CategoryComparisonFilter setting)
    {
        var configurationDomainEvents = setting.DomainEvents.Cast<IConfigurationDomainEvent>();
        _eventRepository.AddEvents(configurationDomainEvents.Select(x => new EventEntity(x)));

        if (configurationDomainEvents.Any())
        {
            var firstEvent = configurationDomainEvents.First();
            var lastEvent = configurationDomainEvents.Last();
            if (firstEvent.BaseRevision == lastEvent.BaseRevision)
            {
                // If a snapshot row for this draft, key and next revision exists, repeated updates
                // within one revision overwrite it. The query reads the database, so a snapshot
                // that was only added to this context is not found.
                var entity = _context.CategoryComparisonFilterSnapshots.FirstOrDefault(x => x.DraftId == lastEvent.DraftId && x.Revision == lastEvent.BaseRevision + 1 && x.UniqueKey == lastEvent.UniqueKey);
                if (entity == null)
                {
                    _context.CategoryComparisonFilterSnapshots.Add(new CategoryComparisonFilterSnapshotEntity(lastEvent.MasterId, lastEvent.DraftId, lastEvent.BaseRevision + 1, setting.MakeSnapshot()));
                }
                else
                {
                    entity.Snapshot = setting.MakeSnapshot();
                    // Marks every column as modified, so the whole row is written on save.
                    _context.Entry(entity).State = EntityState.Modified;
                }
            }
            else
            {
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }
    }

    public void UndoRedo(CategoryComparisonFilter setting, EventEntity eventEntity, int revision)
    {
        // Rewrites the snapshot one past the given revision. For example, revision 6 updates the
        // row stored as 7. When no row matches, nothing changes.
        var entity = _context.CategoryComparisonFilterSnapshots.FirstOrDefault(x => x.DraftId == eventEntity.DraftId && x.Revision == revision + 1 && x.UniqueKey == eventEntity.UniqueKey);
        if (entity != null)
        {
            entity.Snapshot = setting.MakeSnapshot();
            _context.Entry(entity).State = EntityState.Modified;
        }
    }
#pragma warning restore CS0618 // クラスまたはメンバーが旧型式です
}

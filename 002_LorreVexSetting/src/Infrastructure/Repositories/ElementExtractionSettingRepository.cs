/*
 * Records ElementExtractionSetting changes as configuration events plus a snapshot of the setting
 * per revision; no setting row is tracked. Add and Update pass every domain event to
 * IEventRepository and number the snapshot one past the events' base revision. Update and UndoRedo
 * overwrite an existing snapshot found by draft, revision and element type. Lookups go through
 * IRepositoryHelper.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.ElementExtractionSettingAggregate;
using LorreVex.Setting.Infrastructure.EntityConfigurations;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories;

public class ElementExtractionSettingRepository : IElementExtractionSettingRepository
{
    private readonly SettingContext _context;
    private readonly IRepositoryHelper _helper;
    private readonly IEventRepository _eventRepository;
    #region IRepository implementation

    public IUnitOfWork UnitOfWork => _context;
    #endregion

    public ElementExtractionSettingRepository(SettingContext context, IRepositoryHelper helper, IEventRepository eventRepository)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _helper = helper ?? throw new ArgumentNullException(nameof(helper));
        _eventRepository = eventRepository ?? throw new ArgumentNullException(nameof(eventRepository));
    }

    public ElementExtractionSetting Add(ElementExtractionSetting setting)
    {
        // Cast requires every domain event to implement IConfigurationDomainEvent; any other type
        // throws InvalidCastException when the sequence is enumerated.
        var events = setting.DomainEvents.Cast<IConfigurationDomainEvent>();

        _eventRepository.AddEvents(events.Select(x => new EventEntity(x)));

        // With no events, no snapshot is staged and the setting is returned as passed; the setting
        // itself is never added to the context here.
        if (events.Any())
        {
            var first = events.First();
            var last = events.Last();

            // When the first and last events share a base revision, one snapshot is stored at the
            // next revision, so events based on revision 4 give a snapshot at revision 5.
            if (first.BaseRevision == last.BaseRevision)
            {
                var snapshot = setting.MakeSnapshot();
                _context.ElementExtractionSettingSnapshots.Add(new ElementExtractionSettingSnapshotEntity(last.MasterId, last.DraftId, last.BaseRevision + 1, snapshot));
            }
            else
            {
                // Events require recalculation of element extraction setting. This is not supported.
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }

        return setting;
    }

    public ValueTask<ElementExtractionSetting?> Find(Guid draftId, string typeKey)
    {
        return _helper.FindElementExtractionSetting(draftId, typeKey, null);
    }

    public void Update(ElementExtractionSetting setting)
    {
        var events = setting.DomainEvents.Cast<IConfigurationDomainEvent>();

        _eventRepository.AddEvents(events.Select(x => new EventEntity(x)));

        if (events.Any())
        {
            var first = events.First();
            var last = events.Last();

            if (first.BaseRevision == last.BaseRevision)
            {
                // This query goes to the database, so a snapshot added in this unit of work but
                // not yet saved is not found.
                var snapshotEntity = _context.ElementExtractionSettingSnapshots.FirstOrDefault(x => x.DraftId == last.DraftId && x.Revision == last.BaseRevision + 1 && x.ElementType == last.ElementType);

                // If there is no snapshot, add it.
                if (snapshotEntity == null)
                {
                    var snapshot = setting.MakeSnapshot();
                    _context.ElementExtractionSettingSnapshots.Add(new ElementExtractionSettingSnapshotEntity(last.MasterId, last.DraftId, last.BaseRevision + 1, snapshot));
                }
                else
                {
                    // The existing row's snapshot content is replaced in place rather than adding
                    // another row for the same draft, revision and element type.
                    snapshotEntity.Snapshot = setting.MakeSnapshot();
                    _context.Entry(snapshotEntity).State = EntityState.Modified;
                }
            }
            else
            {
                // Events require recalculation of element extraction setting. This is not supported.
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }
    }

    public void UndoRedo(ElementExtractionSetting setting, EventEntity eventEntity, int revision)
    {
        // Targets the snapshot one past the given revision, matching the BaseRevision + 1
        // numbering used when saving, so revision 7 updates snapshot 8; if none exists, nothing is
        // staged.
        var snapshotEntity = _context.ElementExtractionSettingSnapshots.FirstOrDefault(x => x.DraftId == eventEntity.DraftId && x.Revision == revision + 1 && x.ElementType == eventEntity.ElementType);

        if (snapshotEntity != null)
        {
            snapshotEntity.Snapshot = setting.MakeSnapshot();
            _context.Entry(snapshotEntity).State = EntityState.Modified;
        }
    }
}

/*
 * Undoes a draft's recorded events back to a requested sequence. Handle runs inside
 * ValidationSettingApplicationService.Edit and walks event sequences downward from the draft's
 * current one. It sends each event to an undo method for that event's category, and most of these
 * methods rebuild the setting from an earlier event with the same master, category, element type
 * and property. Undone events are collected, and the draft's CurrentSequence is set to where the
 * walk stopped. Each setting undo saves through its own repository unit of work, and Edit saves
 * once more at the end.
 */
using LorreVex.Setting.API.DTO;
using LorreVex.Setting.API.Application.ApplicationServices;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using LorreVex.Setting.Infrastructure;
using LorreVex.Setting.Infrastructure.Repositories;
using LorreVex.Share.Domain;
using MediatR;
using Microsoft.EntityFrameworkCore;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;
using Draft = LorreVex.Setting.Domain.DraftAggregate.Draft;
using ElementTypeSetting = LorreVex.Setting.Domain.ElementTypeSettingAggregate.ElementTypeSetting;
using MappingSetting = LorreVex.Setting.Domain.MappingSettingAggregate.MappingSetting;
using LogicSetting = LorreVex.Setting.Domain.Common.LogicSetting;
using GroupingSetting = LorreVex.Setting.Domain.GroupingSettingAggregate.GroupingSetting;
using ComparingSetting = LorreVex.Setting.Domain.ComparingSettingAggregate.ComparingSetting;
using CategoryComparisonFilter = LorreVex.Setting.Domain.CategoryComparisonFilterAggregate.CategoryComparisonFilter;

namespace LorreVex.Setting.API.Application.Commands;

public class UndoCommandHandler : IRequestHandler<UndoCommand, UndoRedoResult>
{
    private readonly SettingContext _context;
    private readonly IEventRepository _eventRepository;
    private readonly IDraftRepository _draftRepositiory;
    private readonly IElementTypeSettingRepository _elementTypeSettingRepository;
    private readonly IMappingSettingRepository _mappingSettingRepository;
    private readonly IGroupingSettingRepository _groupingSettingRepository;
    private readonly IComparingSettingRepository _comparingSettingRepository;
    private readonly ICategoryComparisonFilterRepository _categoryComparisonFilterRepository;
    private readonly ILogicRepository _logicRepository;
    private readonly ValidationSettingApplicationService _applicationService;
    private readonly ConfigurationDomainService _domainService;
    private readonly ILogger<UndoCommandHandler> _logger;

    public UndoCommandHandler(
        SettingContext context,
        IEventRepository eventRepository,
        IDraftRepository draftRepositiory,
        IElementTypeSettingRepository elementTypeSettingRepository,
        IMappingSettingRepository mappingSettingRepository,
        IGroupingSettingRepository groupingSettingRepository,
        IComparingSettingRepository comparingSettingRepository,
        ICategoryComparisonFilterRepository categoryComparisonFilterRepository,
        ILogicRepository logicRepository,
        ValidationSettingApplicationService applicationService,
        ConfigurationDomainService domainService,
        ILogger<UndoCommandHandler> logger)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _eventRepository = eventRepository ?? throw new ArgumentNullException(nameof(eventRepository));
        _draftRepositiory = draftRepositiory ?? throw new ArgumentNullException(nameof(draftRepositiory));
        _elementTypeSettingRepository = elementTypeSettingRepository ?? throw new ArgumentNullException(nameof(elementTypeSettingRepository));
        _mappingSettingRepository = mappingSettingRepository ?? throw new ArgumentNullException(nameof(mappingSettingRepository));
        _groupingSettingRepository = groupingSettingRepository ?? throw new ArgumentNullException(nameof(groupingSettingRepository));
        _comparingSettingRepository = comparingSettingRepository ?? throw new ArgumentNullException(nameof(comparingSettingRepository));
        _categoryComparisonFilterRepository = categoryComparisonFilterRepository ?? throw new ArgumentNullException(nameof(categoryComparisonFilterRepository));
        _logicRepository = logicRepository ?? throw new ArgumentNullException(nameof(logicRepository));
        _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
        _domainService = domainService ?? throw new ArgumentNullException(nameof(domainService));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Returns the draft DTO, the sequence the draft now stands at, and the events undone, newest
    /// first.
    /// </summary>
    public async Task<UndoRedoResult> Handle(UndoCommand request, CancellationToken cancellationToken)
    {
        return await _applicationService.Edit(request.DraftId, async draft =>
        {
            var currentSequence = _eventRepository.GetCurrentSequence(draft.Id);
            // The target is the highest event at or below the requested sequence that is not a
            // Draft event, or 1 if there is none. For example, with events 3 (Draft), 4 (Mapping)
            // and 5 (Draft) and a request of 5, the target is 4.
            var targetSequence = _context.Events
                .Where(x => x.DraftId == draft.Id && x.Sequence <= request.Sequence && x.Category != EventCategory.Draft.Id)
                .OrderByDescending(x => x.Sequence)
                .FirstOrDefault()?.Sequence ?? 1;
            var events = new List<Event>();

            // The walk goes on only while each event is undone and an earlier sequence exists. A
            // false result leaves prevSequence null and stops at that event. A Created draft
            // event, a missing setting or a missing element type history all halt the walk this
            // way.
            while (currentSequence >= targetSequence)
            {
                var currentEvent = _eventRepository.GetEvent(draft.Id, currentSequence);
                var category = EventCategory.FromValue<EventCategory>(currentEvent.Category);

                var result = false;
                if (category == EventCategory.Draft) {
                    // A RevisionAdded undo lowers draft.Revision here, and setting undos later in
                    // the same walk pass that lowered revision to their repositories.
                    result = UndoDraft(ref draft, currentEvent);
                } else if (category == EventCategory.ElementTypeSetting) {
                    result = await UndoElementTypeSetting(currentEvent, draft.Revision);
                } else if (category == EventCategory.MappingSetting) {
                    result = await UndoMappingSetting(currentEvent, draft.Revision);
                } else if (category == EventCategory.GroupingSetting) {
                    result = await UndoGroupingSetting(currentEvent, draft.Revision);
                } else if (category == EventCategory.ComparingSetting) {
                    result = await UndoComparingSetting(currentEvent, draft.Revision);
                } else if (category == EventCategory.CategoryComparisonFilter) {
                    result = await UndoCategoryComparisonFilter(currentEvent, draft.Revision);
                }

                // Stays null when the undo fails or when GetPrevSequence finds no earlier event,
                // and either case ends the loop.
                int? prevSequence = null;
                if (result) {
                    events.Add(new Event(currentEvent));
                    prevSequence = _eventRepository.GetPrevSequence(currentEvent.DraftId, currentEvent.Sequence);
                }

                if (prevSequence == null) break;
                currentSequence = prevSequence.Value;
            }

            // Traced: with events 2, 4 and 6, a current sequence of 6 and a target of 4, events 6
            // and 4 are undone, the previous sequence is 2, the loop exits, and CurrentSequence
            // becomes 2. If an undo fails, the failing event's sequence is stored instead.
            draft.CurrentSequence = currentSequence;
            _draftRepositiory.Update(draft);

            return new UndoRedoResult(
                new DTO.Draft(draft),
                currentSequence,
                events
            );
        }, cancellationToken);
    }

    /// <summary>
    /// Returns false only for Created, which halts the walk. StateChanged restores the state from
    /// the latest earlier StateChanged event of this draft, or DraftInitialState otherwise.
    /// RevisionAdded sets the revision to NewRevision - 1. Any other type returns true with no
    /// change.
    /// </summary>
    private bool UndoDraft(ref Draft draft, EventEntity eventEntity)
    {
        var domainEventType = DraftDomainEventType.FromValue<DraftDomainEventType>(eventEntity.Type);

        if (domainEventType == DraftDomainEventType.Created)
        {
            return false;
        }
        else if (domainEventType == DraftDomainEventType.StateChanged)
        {
            // Passing false also requires the same Type. The query sorts by base version and then
            // by sequence, and LastOrDefault takes the final match.
            var prevEvent = GetPrevSameEventEntities(eventEntity, false).ToList().LastOrDefault();
            // A state found on another draft of the same master is not reused; in that case the
            // draft falls back to DraftInitialState.
            if (prevEvent != null && prevEvent.DraftId == eventEntity.DraftId)
            {
                var data = DraftStateChangedData.Deserialize(prevEvent.Data);
                var state = DraftState.FromValue<DraftState>(data.State);
                draft.UndoRedo(state, null);
            }
            else
            {
                draft.UndoRedo(DraftState.DraftInitialState, null);
            }
        }
        else if (domainEventType == DraftDomainEventType.RevisionAdded)
        {
            var data = RevisionAddedData.Deserialize(eventEntity.Data);
            draft.UndoRedo(null, data.NewRevision - 1);
        }

        return true;
    }

    /// <summary>
    /// Restores only the execution type, taken from the last earlier event for this element type.
    /// With no earlier event it logs an error and returns false, which stops the undo walk.
    /// </summary>
    private async Task<bool> UndoElementTypeSetting(EventEntity eventEntity, int revision)
    {
        var setting = await _elementTypeSettingRepository.Find(eventEntity.DraftId, eventEntity.ElementType);
        if (setting == null) return false;

        var prevEvent = GetPrevSameEventEntities(eventEntity).ToList().LastOrDefault();
        if (prevEvent == null)
        {
            _logger.LogError("Invalid UndoElementTypeSetting Command: {ElementType}, DraftId={DraftId}, Revision={revision}",
                eventEntity.ElementType, eventEntity.DraftId, revision);
            return false;
        }

        var snapshot = ElementTypeSetting.Snapshot.Deserialize(prevEvent.Data);
        var executionType = ExecutionType.FromValue<ExecutionType>(snapshot.ExecutionType);

        setting.UndoRedo(executionType);

        // The repository gets the event and revision with the changed setting, and the save runs
        // at once, before Edit's final save.
        _elementTypeSettingRepository.UndoRedo(setting, eventEntity, revision);
        await _elementTypeSettingRepository.UnitOfWork.SaveEntitiesAsync();
        return true;
    }

    /// <summary>
    /// Looks the setting up by draft, element type and property.
    /// </summary>
    private async Task<bool> UndoMappingSetting(EventEntity eventEntity, int revision)
    {
        var setting = await _mappingSettingRepository.Find(eventEntity.DraftId, eventEntity.ElementType, eventEntity.Property);
        if (setting == null) return false;

        var prevEvent = GetPrevSameEventEntities(eventEntity).ToList().LastOrDefault();

        var eventType = MappingSettingDomainEventType.FromValue<MappingSettingDomainEventType>(eventEntity.Type);
        // Undoing a Created event, or one with no earlier event, resets the mapping: default
        // weight, not mandatory, disabled, and a new Score logic. That logic's value type is read
        // from this event's own snapshot, because no earlier snapshot may exist.
        if (eventType == MappingSettingDomainEventType.Created || prevEvent == null)
        {
            var snapshot = MappingSetting.Snapshot.Deserialize(eventEntity.Data);
            var valueType = Share.Domain.Enumeration.FromValue<Setting.Domain.ElementTypeAggregate.ValueType>(snapshot.Logic.TargetType);
            var logicSetting = new LogicSetting(eventEntity.DraftId, LogicCategory.Score, valueType);
            logicSetting.UndoDefault();
            setting.UndoRedo(MappingWeight.Default, false, false, logicSetting);
        }
        else
        {
            // Otherwise weight, mandatory, enabled flag and logic all come from the previous
            // event's snapshot.
            var snapshot = MappingSetting.Snapshot.Deserialize(prevEvent.Data);
            var logicSetting = LogicSetting.FromSnapshot(eventEntity.DraftId, snapshot.Logic);
            setting.UndoRedo(new MappingWeight(snapshot.Weight), snapshot.Mandatory, snapshot.IsEnabled, logicSetting);
        }

        _mappingSettingRepository.UndoRedo(setting, eventEntity, revision);
        await _mappingSettingRepository.UnitOfWork.SaveEntitiesAsync();
        return true;
    }

    private async Task<bool> UndoGroupingSetting(EventEntity eventEntity, int revision)
    {
        var setting = await _groupingSettingRepository.Find(eventEntity.DraftId, eventEntity.ElementType, eventEntity.Property);
        if (setting == null) return false;

        var eventType = GroupingSettingDomainEventType.FromValue<GroupingSettingDomainEventType>(eventEntity.Type);
        // Enabled and Created are undone by disabling, and Disabled by enabling. Other event types
        // leave the flag unchanged but still go to the repository and return true.
        if (eventType == GroupingSettingDomainEventType.Enabled || eventType == GroupingSettingDomainEventType.Created)
        {
            setting.UndoRedo(false);
        }
        else if (eventType == GroupingSettingDomainEventType.Disabled)
        {
            setting.UndoRedo(true);
        }

        _groupingSettingRepository.UndoRedo(setting, eventEntity, revision);
        await _groupingSettingRepository.UnitOfWork.SaveEntitiesAsync();
        return true;
    }

    private async Task<bool> UndoComparingSetting(EventEntity eventEntity, int revision)
    {
        var setting = await _comparingSettingRepository.Find(eventEntity.DraftId, eventEntity.ElementType, eventEntity.Property);
        if (setting == null) return false;

        var eventType = ComparingSettingDomainEventType.FromValue<ComparingSettingDomainEventType>(eventEntity.Type);
        if (eventType == ComparingSettingDomainEventType.Enabled)
        {
            setting.UndoRedo(false);
        }
        else if (eventType == ComparingSettingDomainEventType.Disabled)
        {
            setting.UndoRedo(true);
        }
        else
        {
            // Other event types scan earlier events from newest to oldest. The newest Enabled or
            // Disabled seen decides Compare or NotCompare and overrides the snapshot. The first
            // snapshot event reached supplies the logic, and also the execution type when no
            // toggle followed it. For example, [snapshot NotCompare, Enabled] gives Compare with
            // that snapshot's logic. With no snapshot event the setting is left unchanged.
            var prevEvents = GetPrevSameEventEntities(eventEntity).ToList();
            bool? isEnable = null;
            for (var i = prevEvents.Count - 1; i >= 0; i--)
            {
                var prevEvent = prevEvents[i];
                if (prevEvent.Type == ComparingSettingDomainEventType.Enabled.Id)
                {
                    isEnable ??= true;
                    continue;
                }
                else if (prevEvent.Type == ComparingSettingDomainEventType.Disabled.Id)
                {
                    isEnable ??= false;
                    continue;
                }
                else
                {
                    var snapshot = ComparingSetting.Snapshot.Deserialize(prevEvent.Data);
                    var executionType = isEnable.HasValue
                        ? isEnable.Value == true ? ExecutionType.Compare : ExecutionType.NotCompare
                        : ExecutionType.FromValue<ExecutionType>(snapshot.ExecutionType);
                    var logic = LogicSetting.FromSnapshot(eventEntity.DraftId, snapshot.Logic);
                    setting.UndoRedo(executionType, logic);
                    break;
                }
            }
        }

        _comparingSettingRepository.UndoRedo(setting, eventEntity, revision);
        await _comparingSettingRepository.UnitOfWork.SaveEntitiesAsync();
        return true;
    }

    private async Task<bool> UndoCategoryComparisonFilter(EventEntity eventEntity, int revision)
    {
        // Looked up by UniqueKey rather than by element type and property.
        var setting = await _categoryComparisonFilterRepository.Find(eventEntity.DraftId, eventEntity.UniqueKey);
        if (setting == null) return false;

        // Flips the enabled flag in this event's own snapshot, so a snapshot with IsEnabled true
        // leaves the filter disabled.
        var snapshot = CategoryComparisonFilter.Snapshot.Deserialize(eventEntity.Data);
        setting.UndoRedo(!snapshot.IsEnabled);

        _categoryComparisonFilterRepository.UndoRedo(setting, eventEntity, revision);
        await _categoryComparisonFilterRepository.UnitOfWork.SaveEntitiesAsync();
        return true;
    }

    /// <summary>
    /// Queries events with the same master, category, element type and property that precede the
    /// given one: any event of another draft, or an earlier sequence of the same draft. Results are
    /// ordered by the owning draft's BaseVersion and then by sequence, and callers take the last
    /// item. Each caller calls ToList first, so every match is loaded.
    /// </summary>
    private IQueryable<EventEntity> GetPrevSameEventEntities(EventEntity eventEntity, bool notCheckType = true)
    {
        return _context.Events
            .Where(x =>
                x.MasterId == eventEntity.MasterId &&
                x.Category == eventEntity.Category &&
                (notCheckType || x.Type == eventEntity.Type) &&
                x.ElementType == eventEntity.ElementType &&
                x.Property == eventEntity.Property &&
                (x.DraftId != eventEntity.DraftId || x.Sequence < eventEntity.Sequence)
            )
            .Join(_context.Drafts, e => e.DraftId, d => d.Id, (e, d) => new { Event = e, d.BaseVersion })
            .OrderBy(x => x.BaseVersion)
            .ThenBy(x => x.Event.Sequence)
            .Select(x => x.Event);
    }
}

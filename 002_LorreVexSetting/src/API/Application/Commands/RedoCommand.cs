/*
 * Replays a draft's recorded events forward from its current sequence, inside the application
 * service's Edit callback for that draft. Handle first picks a target sequence, then steps through
 * events one at a time and sends each to a per-category method that loads the affected aggregate,
 * applies the state held in the event, records the step through its repository's UndoRedo and
 * saves. The loop stops at the target or at the first event a method refuses, such as a draft
 * creation, a missing aggregate or an unhandled category. The sequence reached is written back to
 * the draft and returned with the replayed events.
 */
using LorreVex.Setting.API.DTO;
using MediatR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Infrastructure;
using LorreVex.Setting.Infrastructure.Repositories;
using LorreVex.Setting.API.Application.ApplicationServices;
using Microsoft.Extensions.Logging;
using ElementTypeSetting = LorreVex.Setting.Domain.ElementTypeSettingAggregate.ElementTypeSetting;
using MappingSetting = LorreVex.Setting.Domain.MappingSettingAggregate.MappingSetting;
using LogicSetting = LorreVex.Setting.Domain.Common.LogicSetting;
using GroupingSetting = LorreVex.Setting.Domain.GroupingSettingAggregate.GroupingSetting;
using ComparingSetting = LorreVex.Setting.Domain.ComparingSettingAggregate.ComparingSetting;
using CategoryComparisonFilter = LorreVex.Setting.Domain.CategoryComparisonFilterAggregate.CategoryComparisonFilter;

namespace LorreVex.Setting.API.Application.Commands
{
    /// <summary>
    /// DraftId selects the draft to replay; Sequence is the position after which the next non-draft
    /// event bounds how far the replay goes.
    /// </summary>
    public class RedoCommand : IRequest<UndoRedoResult>
    {
        public Guid DraftId { get; set; }
        public int Sequence { get; set; }
    }

    public class RedoCommandHandler : IRequestHandler<RedoCommand, UndoRedoResult>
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
        private readonly ILogger<RedoCommandHandler> _logger;

        public RedoCommandHandler(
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
            ILogger<RedoCommandHandler> logger)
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
        /// All work runs inside the Edit callback, so the draft passed in is the one the
        /// application service loaded for DraftId, and the result it returns is what Handle
        /// returns.
        /// </summary>
        public async Task<UndoRedoResult> Handle(RedoCommand request, CancellationToken cancellationToken)
        {
            return await _applicationService.Edit(request.DraftId, async draft =>
            {
                // Replay starts from the sequence the event repository reports as current for this
                // draft, not from request.Sequence.
                var currentSequence = _eventRepository.GetCurrentSequence(draft.Id);
                // Target selection: take the earliest event after request.Sequence whose category
                // is not Draft; if one exists, the target is the sequence GetPrevSequence gives
                // for it, otherwise it is the draft's latest sequence. For example, with
                // request.Sequence 3, a draft event at 4 and a mapping event at 5, the search
                // skips 4 and finds 5, and the target becomes GetPrevSequence of 5. With no such
                // later event, every remaining event up to the latest is eligible.
                var targetSequence = _context.Events
                    .Where(x =>
                        x.DraftId == draft.Id &&
                        x.Sequence > request.Sequence &&
                        x.Category != EventCategory.Draft.Id)
                    .OrderBy(x => x.Sequence)
                    .FirstOrDefault()?.Sequence is { } sequence
                    ? _eventRepository.GetPrevSequence(draft.Id, sequence)
                    : _eventRepository.GetLatestSequence(draft.Id);

                // Collects only the events that were actually replayed, in order, for the result.
                var events = new List<DTO.Event>();

                // The bound is checked before each step, and the loop also ends when
                // GetNextSequence returns null because no later event exists.
                while (currentSequence < targetSequence &&
                    _eventRepository.GetNextSequence(draft.Id, currentSequence) is { } nextSequence)
                {
                    var nextEvent = _eventRepository.GetEvent(draft.Id, nextSequence);
                    // Each arm compares the event's category to one EventCategory value; draft
                    // events are applied to the draft in place, and the rest receive the draft's
                    // Revision read at that step, so a revision change replayed earlier in the
                    // same loop can alter the value passed to later events. A category with no arm
                    // yields false.
                    var redoResult = Enumeration.FromValue<EventCategory>(nextEvent.Category) switch
                    {
                        _ when Enumeration.FromValue<EventCategory>(nextEvent.Category) == EventCategory.Draft
                            => RedoDraft(ref draft, nextEvent),
                        _ when Enumeration.FromValue<EventCategory>(nextEvent.Category) == EventCategory.ElementTypeSetting
                            => await RedoElementTypeSetting(nextEvent, draft.Revision),
                        _ when Enumeration.FromValue<EventCategory>(nextEvent.Category) == EventCategory.MappingSetting
                            => await RedoMappingSetting(nextEvent, draft.Revision),
                        _ when Enumeration.FromValue<EventCategory>(nextEvent.Category) == EventCategory.GroupingSetting
                            => await RedoGroupingSetting(nextEvent, draft.Revision),
                        _ when Enumeration.FromValue<EventCategory>(nextEvent.Category) == EventCategory.ComparingSetting
                            => await RedoComparingSetting(nextEvent, draft.Revision),
                        _ when Enumeration.FromValue<EventCategory>(nextEvent.Category) == EventCategory.CategoryComparisonFilter
                            => await RedoCategoryComparisonFilter(nextEvent, draft.Revision),
                        _ => false,
                    };

                    // A refused event halts the replay without advancing currentSequence, so the
                    // draft stays positioned on the last event that succeeded, and that event and
                    // everything after it remain available for a later redo.
                    if (!redoResult)
                    {
                        break;
                    }

                    // The event is recorded and the cursor advanced only after its redo succeeded,
                    // which keeps the returned list and the stored sequence in step.
                    events.Add(new DTO.Event(nextEvent));
                    currentSequence = nextSequence;
                }

                // The reached sequence is written back even when nothing was replayed, in which
                // case it equals the sequence read at the start.
                draft.CurrentSequence = currentSequence;
                _draftRepositiory.Update(draft);

                // Returns the draft as a DTO together with the final sequence and the replayed
                // events.
                return new UndoRedoResult(new DTO.Draft(draft), currentSequence, events);
            }, cancellationToken);
        }

        /// <summary>
        /// Applies a draft-level event to the draft itself; it returns false only for a creation
        /// event, and true for every other draft event type, including ones it leaves unapplied.
        /// </summary>
        private bool RedoDraft(ref LorreVex.Setting.Domain.DraftAggregate.Draft draft, EventEntity eventEntity)
        {
            var draftEventType = Enumeration.FromValue<DraftDomainEventType>(eventEntity.Type);
            // A creation event is never replayed, so redo always stops in front of one.
            if (draftEventType == DraftDomainEventType.Created)
            {
                return false;
            }

            // A state change restores the state stored in the event data, looked up by its numeric
            // value.
            if (draftEventType == DraftDomainEventType.StateChanged)
            {
                var data = DraftStateChangedData.Deserialize(eventEntity.Data);
                var state = Enumeration.FromValue<DraftState>(data.State);
                draft.UndoRedo(state: state);
            }
            else if (draftEventType == DraftDomainEventType.RevisionAdded)
            {
                var data = RevisionAddedData.Deserialize(eventEntity.Data);
                draft.UndoRedo(revision: data.NewRevision);
            }

            // Draft event types other than StateChanged and RevisionAdded reach this line without
            // changing the draft and still count as replayed.
            return true;
        }

        /// <summary>
        /// Restores an element type setting's execution type from the event snapshot; returns false
        /// if no setting exists for the event's draft and element type.
        /// </summary>
        private async Task<bool> RedoElementTypeSetting(EventEntity eventEntity, int revision)
        {
            var elementTypeSetting = await _elementTypeSettingRepository.Find(eventEntity.DraftId, eventEntity.ElementType);
            if (elementTypeSetting == null)
            {
                return false;
            }

            // Only ExecutionType is read from the snapshot; it is stored as a value and converted
            // back into the enumeration.
            var snapshot = ElementTypeSetting.Snapshot.Deserialize(eventEntity.Data);
            var executionType = Enumeration.FromValue<ExecutionType>(snapshot.ExecutionType);
            elementTypeSetting.UndoRedo(executionType);
            // The repository records the step against this event and the given revision before the
            // save below persists it.
            _elementTypeSettingRepository.UndoRedo(elementTypeSetting, eventEntity, revision);
            // Each replayed event is saved on its own, so the events before a later refusal stay
            // persisted.
            await _elementTypeSettingRepository.UnitOfWork.SaveEntitiesAsync();
            return true;
        }

        /// <summary>
        /// Restores a mapping setting, found by draft, element type and property, from its
        /// snapshot: weight, mandatory flag, enabled flag and logic.
        /// </summary>
        private async Task<bool> RedoMappingSetting(EventEntity eventEntity, int revision)
        {
            var mappingSetting = await _mappingSettingRepository.Find(eventEntity.DraftId, eventEntity.ElementType, eventEntity.Property);
            if (mappingSetting == null)
            {
                return false;
            }

            // The snapshot's logic is rebuilt into a LogicSetting bound to the event's draft
            // before it is handed to the setting.
            var snapshot = MappingSetting.Snapshot.Deserialize(eventEntity.Data);
            var logic = LogicSetting.FromSnapshot(eventEntity.DraftId, snapshot.Logic);
            mappingSetting.UndoRedo(
                new MappingWeight(snapshot.Weight),
                snapshot.Mandatory,
                snapshot.IsEnabled,
                logic);
            _mappingSettingRepository.UndoRedo(mappingSetting, eventEntity, revision);
            await _mappingSettingRepository.UnitOfWork.SaveEntitiesAsync();
            return true;
        }

        /// <summary>
        /// Restores a grouping setting's enabled flag; returns false only if no setting exists for
        /// the event's draft, element type and property.
        /// </summary>
        private async Task<bool> RedoGroupingSetting(EventEntity eventEntity, int revision)
        {
            var groupingSetting = await _groupingSettingRepository.Find(eventEntity.DraftId, eventEntity.ElementType, eventEntity.Property);
            if (groupingSetting == null)
            {
                return false;
            }

            var eventType = Enumeration.FromValue<GroupingSettingDomainEventType>(eventEntity.Type);
            // Event data may be empty, for example on a plain enable or disable event, so the
            // snapshot is only deserialized when there is data.
            var snapshot = string.IsNullOrEmpty(eventEntity.Data)
                ? null
                : GroupingSetting.Snapshot.Deserialize(eventEntity.Data);

            // The event type is checked first, and the snapshot flag second. For an event that is
            // neither Enabled nor Disabled and has no snapshot, neither branch runs, yet the event
            // is still recorded and counted as replayed.
            if (eventType == GroupingSettingDomainEventType.Enabled || snapshot?.IsEnabled == true)
            {
                groupingSetting.UndoRedo(true);
            }
            else if (eventType == GroupingSettingDomainEventType.Disabled || snapshot?.IsEnabled == false)
            {
                groupingSetting.UndoRedo(false);
            }

            _groupingSettingRepository.UndoRedo(groupingSetting, eventEntity, revision);
            await _groupingSettingRepository.UnitOfWork.SaveEntitiesAsync();
            return true;
        }

        /// <summary>
        /// Restores a comparing setting; Enabled and Disabled events only toggle its flag, and any
        /// other event type restores execution type and logic from the snapshot.
        /// </summary>
        private async Task<bool> RedoComparingSetting(EventEntity eventEntity, int revision)
        {
            var comparingSetting = await _comparingSettingRepository.Find(eventEntity.DraftId, eventEntity.ElementType, eventEntity.Property);
            if (comparingSetting == null)
            {
                return false;
            }

            var eventType = Enumeration.FromValue<ComparingSettingDomainEventType>(eventEntity.Type);
            if (eventType == ComparingSettingDomainEventType.Enabled)
            {
                comparingSetting.UndoRedo(true);
            }
            else if (eventType == ComparingSettingDomainEventType.Disabled)
            {
                comparingSetting.UndoRedo(false);
            }
            else
            {
                // In this branch the event data must hold a comparing snapshot, because the code
                // deserializes it without first checking for empty data.
                var snapshot = ComparingSetting.Snapshot.Deserialize(eventEntity.Data);
                var executionType = Enumeration.FromValue<ExecutionType>(snapshot.ExecutionType);
                var logic = LogicSetting.FromSnapshot(eventEntity.DraftId, snapshot.Logic);
                comparingSetting.UndoRedo(executionType, logic);
            }

            _comparingSettingRepository.UndoRedo(comparingSetting, eventEntity, revision);
            await _comparingSettingRepository.UnitOfWork.SaveEntitiesAsync();
            return true;
        }

        /// <summary>
        /// Restores a category comparison filter's enabled flag from the snapshot; returns false if
        /// no filter matches the event's draft and unique key.
        /// </summary>
        private async Task<bool> RedoCategoryComparisonFilter(EventEntity eventEntity, int revision)
        {
            // The filter is found by the event's UniqueKey, unlike the save command, which looks
            // filters up by type key and category.
            var filter = await _categoryComparisonFilterRepository.Find(eventEntity.DraftId, eventEntity.UniqueKey);
            if (filter == null)
            {
                return false;
            }

            var snapshot = CategoryComparisonFilter.Snapshot.Deserialize(eventEntity.Data);
            filter.UndoRedo(snapshot.IsEnabled);
            _categoryComparisonFilterRepository.UndoRedo(filter, eventEntity, revision);
            await _categoryComparisonFilterRepository.UnitOfWork.SaveEntitiesAsync();
            return true;
        }
    }
}

/*
 * Models one comparison rule for a single property of an element type within a draft: whether the
 * property is compared, and which logic does the comparing. Creation, update, enable and disable
 * go through draft.TryEdit and raise a domain event for the change. Snapshot is the form used for
 * event payloads, serialization and rebuilding. PlayBackDomainEvent and the UndoRedo overloads
 * reapply past changes directly, with no TryEdit and no new events.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ComparingSettingAggregate
{
    public class ComparingSetting : Entity, IAggregateRoot
    {
        /// <summary>
        /// Comparison logic for this setting. Its target value type is taken from the property at
        /// creation and reused when Update builds a candidate logic.
        /// </summary>
        private LogicSetting _logicSetting;

        public Guid DraftId { get; private set; }

        public string TypeKey { get; private set; }

        public string PropertyKey { get; private set; }

        public ExecutionType ExecutionType { get; private set; }

        protected ComparingSetting()
        {
        }

        /// <summary>
        /// Logic data is applied before ComparingSettingCreated is raised, because that event
        /// snapshots this object and must see the final logic.
        /// </summary>
        protected ComparingSetting(Draft draft, string typeKey, Property property, ExecutionType executionType, ILogicSettingData logicData)
        {
            DraftId = draft.Id;
            TypeKey = typeKey;
            PropertyKey = property.Key.Value;
            ExecutionType = executionType;
            _logicSetting = new LogicSetting(draft.Id, LogicCategory.Compare, property.ValueType);
            logicData.Apply(draft, _logicSetting);

            AddDomainEvent(new ComparingSettingCreated(draft, this));
        }

        public static async Task<ComparingSetting?> CreateNew(Draft draft, string typeKey, Property property, ExecutionType executionType, ILogicSettingData logicData, ConfigurationDomainService service)
        {
            // A setting is unique per draft, type key and property key; a second one for the same
            // triple throws SettingDomainException.
            var alreadyExists = await service.IsComparingSettingExist(draft.Id, typeKey, property.Key.Value);
            if (alreadyExists)
            {
                throw new SettingDomainException("Comparing Setting is already exists");
            }

            // The result of draft.TryEdit is returned as is, so callers must handle a null
            // setting.
            return draft.TryEdit<ComparingSetting>(
                draft.Id,
                () => new ComparingSetting(draft, typeKey, property, executionType, logicData)
            );
        }

        /// <summary>
        /// Builds the setting the same way as CreateNew but skips the repository uniqueness check,
        /// so no domain service is needed.
        /// </summary>
        public static ComparingSetting? CreateNewOnImport(Draft draft, string typeKey, Property property, ExecutionType executionType, ILogicSettingData logicData)
        {
            return draft.TryEdit<ComparingSetting>(
                draft.Id,
                () => new ComparingSetting(draft, typeKey, property, executionType, logicData)
            );
        }

        public void Update(Draft draft, ExecutionType executionType, ILogicSettingData logicData)
        {
            // If the execution type is unchanged, the new logic is applied to a throwaway
            // LogicSetting and compared by snapshot. An identical result returns with no edit and
            // no ComparingSettingUpdated event. A changed execution type skips this comparison and
            // always edits.
            if (ExecutionType == executionType)
            {
                var newLogic = new LogicSetting(draft.Id, LogicCategory.Compare, _logicSetting.TargetType);
                logicData.Apply(draft, newLogic);

                if (_logicSetting.MakeSnapshot().DeepEquals(newLogic.MakeSnapshot()))
                {
                    // nothing to update.
                    return;
                }
            }

            draft.TryEdit(DraftId, () =>
            {
                ExecutionType = executionType;
                // The edit applies logicData to the existing _logicSetting in place; the candidate
                // built above is discarded.
                logicData.Apply(draft, _logicSetting);

                AddDomainEvent(new ComparingSettingUpdated(draft, this));
            });
        }

        /// <summary>
        /// Restores execution type and logic directly, without TryEdit or an event; the passed
        /// LogicSetting becomes the current one.
        /// </summary>
        public void UndoRedo(ExecutionType executionType, LogicSetting logicSetting)
        {
            ExecutionType = executionType;
            _logicSetting = logicSetting;
        }

        public void Enable(Draft draft)
        {
            // Already comparing: nothing changes and no ComparingSettingEnabled event is raised.
            // Disable follows the same rule for NotCompare.
            if (ExecutionType == ExecutionType.Compare)
            {
                return;
            }

            draft.TryEdit(DraftId, () =>
            {
                ExecutionType = ExecutionType.Compare;

                AddDomainEvent(new ComparingSettingEnabled(draft, this));
            });
        }

        public void Disable(Draft draft)
        {
            if (ExecutionType == ExecutionType.NotCompare)
            {
                return;
            }

            draft.TryEdit(DraftId, () =>
            {
                ExecutionType = ExecutionType.NotCompare;

                AddDomainEvent(new ComparingSettingDisabled(draft, this));
            });
        }

        public void UndoRedo(bool isCompare)
        {
            ExecutionType = isCompare ? ExecutionType.Compare : ExecutionType.NotCompare;
        }

        public Snapshot MakeSnapshot()
        {
            return new Snapshot(this);
        }

        /// <summary>
        /// Rebuilds through the protected parameterless constructor. The draft id comes from the
        /// caller, since the snapshot holds none. The execution type is resolved from its stored
        /// integer id.
        /// </summary>
        public static ComparingSetting FromSnapshot(Guid draftId, Snapshot snapshot)
        {
            return new ComparingSetting
            {
                DraftId = draftId,
                TypeKey = snapshot.TypeKey,
                PropertyKey = snapshot.PropertyKey,
                ExecutionType = Enumeration.FromValue<ExecutionType>(snapshot.ExecutionType),
                _logicSetting = LogicSetting.FromSnapshot(draftId, snapshot.Logic),
            };
        }

        /// <summary>
        /// Replays only ComparingSetting events whose element type and property match this setting.
        /// Created changes nothing, Updated reapplies its full snapshot, and Enabled or Disabled
        /// set only the execution type. DraftId is reassigned after the loop, so a setting replayed
        /// onto another draft ends up belonging to it.
        /// </summary>
        public void PlayBackDomainEvent(Guid draftId, IEnumerable<IConfigurationDomainEvent> events)
        {
            foreach (var @event in events)
            {
                if (@event.Category != EventCategory.ComparingSetting)
                {
                    continue;
                }

                if (@event.ElementType != TypeKey)
                {
                    continue;
                }

                if (@event.Property != PropertyKey)
                {
                    continue;
                }

                switch (@event)
                {
                    case ComparingSettingCreated:
                        {
                            break;
                        }
                    case ComparingSettingUpdated updated:
                        {
                            ApplySnapshot(updated.ConcreteData);

                            break;
                        }
                    case ComparingSettingEnabled enabled:
                        {
                            ExecutionType = ExecutionType.Compare;

                            break;
                        }
                    case ComparingSettingDisabled disabled:
                        {
                            ExecutionType = ExecutionType.NotCompare;

                            break;
                        }
                    default:
                        {
                            continue;
                        }
                }
            }

            DraftId = draftId;
        }

        private void ApplySnapshot(Snapshot snapshot)
        {
            // The snapshot must describe this same type and property; otherwise the exception
            // reports both pairs as current : snapshot.
            if (snapshot.TypeKey != TypeKey || snapshot.PropertyKey != PropertyKey)
            {
                throw new SettingDomainException(
                    $"Target missmatch " +
                    $"ElementType=({TypeKey} : {snapshot.TypeKey}), " +
                    $"Property=({PropertyKey} : {snapshot.PropertyKey}) "
                );
            }

            ExecutionType = Enumeration.FromValue<ExecutionType>(snapshot.ExecutionType);

            // Logic is updated in place, keeping the same LogicSetting instance.
            _logicSetting.ApplySnapshot(snapshot.Logic);
        }

        /// <summary>
        /// Serializable state of a setting, used as event payload and for rebuilding. The execution
        /// type is kept as its integer id, the logic as its own snapshot, and JSON goes through
        /// Jil.
        /// </summary>
        public class Snapshot : IDomainEventData
        {
            public string TypeKey { get; private set; }
            public string PropertyKey { get; private set; }
            public int ExecutionType { get; private set; }
            public LogicSettingSnapshot Logic { get; private set; }

            private Snapshot()
            {
            }

            public Snapshot(ComparingSetting setting)
            {
                TypeKey = setting.TypeKey;
                PropertyKey = setting.PropertyKey;
                ExecutionType = setting.ExecutionType.Id;
                Logic = setting._logicSetting.MakeSnapshot();
            }

            public string Serialize()
            {
                return Jil.JSON.Serialize(this);
            }

            public static Snapshot Deserialize(string json)
            {
                return Jil.JSON.Deserialize<Snapshot>(json);
            }
        }
    }
}

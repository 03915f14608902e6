/*
 * Holds one draft's mapping setting for a single element type and property: its weight, mandatory
 * and enabled flags, plus a score logic setting. New settings come from CreateNew, which first
 * asks ConfigurationDomainService whether the draft/type/property triple exists, or from
 * CreateNewOnImport, which skips that check. Both run the constructor inside draft.TryEdit.
 * Update, Enable and Disable change state only when something differs, and each change raises an
 * event carrying a Snapshot. FromSnapshot, PlayBackDomainEvent and ApplySnapshot rebuild state
 * from those snapshots, replaying events in the order given.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Share.Domain;
using Jil;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;

namespace LorreVex.Setting.Domain.MappingSettingAggregate
{
    public class MappingSetting: Entity, IAggregateRoot
    {
        /// <summary>
        /// Score logic built from the property's value type; Update and ApplySnapshot change this
        /// instance in place, while UndoRedo and FromSnapshot replace it with another one.
        /// </summary>
        private LogicSetting _logicSetting;

        public Guid DraftId { get; private set; }
        public string TypeKey { get; private set; }
        public string PropertyKey { get; private set; }
        public MappingWeight Weight { get; private set; }
        public bool Mandatory { get; private set; }
        public bool IsEnabled { get; private set; }

        protected MappingSetting() { }

        protected MappingSetting(Draft draft, string typeKey, string propertyKey, 
            ValueType valueType,  
            MappingWeight weight, bool mandatory, bool isEnabled,
            ILogicSettingData logicData)
        {
            DraftId = draft.Id;
            TypeKey = typeKey;
            PropertyKey = propertyKey;
            Weight = weight;
            Mandatory = mandatory;
            IsEnabled = isEnabled;
            // The logic setting shares the draft id and is filled by logicData before the event
            // below is raised.
            _logicSetting = new(draft.Id, LogicCategory.Score, valueType);
            logicData.Apply(draft, _logicSetting);
            // Raised last so that the snapshot taken by the event already holds every field and
            // the applied logic.
            AddDomainEvent(new MappingSettingCreated(draft, this));
        }

        public static async Task<MappingSetting> CreateNew(Draft draft,
            string typeKey, Property property,
            MappingWeight weight, bool mandatory, bool isEnabled,
            ILogicSettingData logicData,
            ConfigurationDomainService service)
        {
            // A duplicate draft/type/property triple throws before TryEdit, so no setting is built
            // and no event is raised.
            var exist =
                await service.IsMappingSettingExist(draft.Id, typeKey, property.Key.Value);

            if (exist)
            {
                throw new SettingDomainException("Mapping setting is already exists.");
            }

            // The constructor runs inside draft.TryEdit keyed by the draft's own id, and TryEdit's
            // result is returned as the new setting.
            return draft.TryEdit(draft.Id, 
                () => new MappingSetting(
                    draft,
                    typeKey,
                    property.Key.Value,
                    property.ValueType,
                    weight,
                    mandatory,
                    isEnabled,
                    logicData));
        }
        
        /// <summary>
        /// Same construction as CreateNew but with no service lookup, so duplicates are not
        /// rejected here and no await is needed.
        /// </summary>
        public static MappingSetting CreateNewOnImport(
            Draft draft,
            string typeKey, Property property,
            MappingWeight weight, bool mandatory, bool isEnabled,
            ILogicSettingData logicData)
        {
            return draft.TryEdit(draft.Id,
                () => new MappingSetting(
                    draft,
                    typeKey,
                    property.Key.Value,
                    property.ValueType,
                    weight,
                    mandatory,
                    isEnabled,
                    logicData));
        }


        public void Update(Draft draft, MappingWeight weight, bool mandatory, bool isEnabled,
            ILogicSettingData logicData)
        {
            // Weights compare as decimals, so 1.0 and 1.00 count as equal and fall through to the
            // logic comparison.
            if (Weight.Value == weight.Value 
                && Mandatory == mandatory
                && IsEnabled == isEnabled)
            {
                // Builds a throwaway logic setting with the same target type and applies logicData
                // to it, so the snapshot comparison has no effect on _logicSetting.
                var other = new LogicSetting(draft.Id, LogicCategory.Score, _logicSetting.TargetType);
                logicData.Apply(draft, other);

                // Identical scalars and an identical logic snapshot mean nothing changes: no
                // TryEdit and no Updated event.
                if (_logicSetting.MakeSnapshot().DeepEquals(other.MakeSnapshot()))
                {
                    return;
                }
            }

            // TryEdit is keyed by the stored DraftId, not by the id of the draft argument.
            draft.TryEdit(DraftId, () =>
            {
                Weight = weight;
                Mandatory = mandatory;
                IsEnabled = isEnabled;
                logicData.Apply(draft, _logicSetting);
                AddDomainEvent(new MappingSettingUpdated(draft, this));
            });
        }

        /// <summary>
        /// Sets state directly, with no TryEdit, no comparison and no domain event, and takes the
        /// given logic instance as its own.
        /// </summary>
        public void UndoRedo(MappingWeight weight, bool mandatory, bool isEnabled, LogicSetting logicSetting)
        {
            Weight = weight;
            Mandatory = mandatory;
            IsEnabled = isEnabled;
            _logicSetting = logicSetting;
        }

        public void Enable(Draft draft)
        {
            // Already enabled returns at once, so repeated calls raise no further Enabled events;
            // Disable below mirrors this.
            if (IsEnabled) return;
            draft.TryEdit(DraftId, () =>
            {
                IsEnabled = true;
                AddDomainEvent(new MappingSettingEnabled(draft, this));
            });
        }

        public void Disable(Draft draft)
        {
            if (!IsEnabled) return;
            draft.TryEdit(DraftId, () =>
            {
                IsEnabled = false;
                AddDomainEvent(new MappingSettingDisabled(draft, this));
            });
        }

        /// <summary>
        /// Event payload that flattens Weight to a decimal and nests the logic snapshot; it is
        /// serialized to and from JSON with Jil.
        /// </summary>
        public class Snapshot: IDomainEventData
        {
            public string TypeKey { get; private set; }
            public string PropertyKey { get; private set; }
            public bool IsEnabled { get; private set; }
            public decimal Weight { get; private set; }
            public bool Mandatory { get; private set; }
            public LogicSettingSnapshot Logic { get; private set; }

            private Snapshot() { }

            public Snapshot(MappingSetting setting)
            {
                TypeKey = setting.TypeKey;
                PropertyKey = setting.PropertyKey;
                IsEnabled = setting.IsEnabled;
                Weight = setting.Weight.Value;
                Mandatory = setting.Mandatory;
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

        public MappingSetting.Snapshot MakeSnapshot()
        {
            return new MappingSetting.Snapshot(this);
        }

        /// <summary>
        /// Rebuilds without any domain event. The draft id comes from the caller because the
        /// snapshot holds none, and a negative Weight throws in MappingWeight.
        /// </summary>
        public static MappingSetting FromSnapshot(Guid draftId, MappingSetting.Snapshot snapshot)
        {
            return new MappingSetting()
            {
                DraftId = draftId,
                TypeKey = snapshot.TypeKey,
                PropertyKey = snapshot.PropertyKey,
                Weight = new MappingWeight(snapshot.Weight),
                Mandatory = snapshot.Mandatory,
                IsEnabled = snapshot.IsEnabled,
                _logicSetting = LogicSetting.FromSnapshot(draftId, snapshot.Logic),
            };
        }

        /// <summary>
        /// Replays only MappingSetting events whose ElementType and Property match this setting, in
        /// sequence, so later events win. For example, Updated (weight 2, enabled) followed by
        /// Disabled leaves weight 2 and IsEnabled false.
        /// </summary>
        public void PlayBackDomainEvent(Guid draftId, IEnumerable<IConfigurationDomainEvent> events)
        {
            foreach (var evt in events)
            {
                if (evt.Category != EventCategory.MappingSetting) continue;
                if (evt.ElementType != TypeKey) continue;
                if (evt.Property != PropertyKey) continue;

                switch (evt)
                {
                    // Creation is already reflected in the state this replay starts from, so
                    // nothing is applied.
                    case MappingSettingCreated:
                        break;
                    case MappingSettingUpdated updated:
                        ApplySnapshot(updated.ConcreteData);
                        break;
                    case MappingSettingEnabled:
                        IsEnabled = true;
                        break;
                    case MappingSettingDisabled:
                        IsEnabled = false;
                        break;
                    default: continue;
                }
            }

            // Set after the loop, so the setting ends up bound to the given draft however many
            // events matched, including none.
            DraftId = draftId;
        }

        /// <summary>
        /// A snapshot for another type or property throws before any field is touched, so a failed
        /// call leaves the state unchanged.
        /// </summary>
        private void ApplySnapshot(Snapshot snapshot)
        {
            if (snapshot.TypeKey != TypeKey 
                || snapshot.PropertyKey != PropertyKey)
            {
                throw new SettingDomainException(
                    $"Target missmatch ElementType=({TypeKey} : {snapshot.TypeKey}), " +
                    $"Property=({PropertyKey} : {snapshot.PropertyKey}) ");
            }
            
            IsEnabled = snapshot.IsEnabled;
            Weight = new MappingWeight(snapshot.Weight);
            Mandatory = snapshot.Mandatory;
            _logicSetting.ApplySnapshot(snapshot.Logic);
        }
    }
}

/*
 * Domain event raised when a mapping setting is built. It keeps a full MappingSetting.Snapshot as
 * its data and copies the type and property keys out of that snapshot for filtering. A new event
 * takes its header from the draft. CreateFromRecord rebuilds the event from stored header values
 * and JSON through the same private constructor.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;

namespace LorreVex.Setting.Domain.MappingSettingAggregate
{
    public class MappingSettingCreated: IConfigurationDomainEvent
    {
        /// <summary>
        /// Static category and type shared by every instance; the instance properties Category and
        /// EventTypeId read from them.
        /// </summary>
        public static readonly EventCategory EventCategory = EventCategory.MappingSetting;
        public static readonly MappingSettingDomainEventType EventType =
            MappingSettingDomainEventType.Created;

        /// <summary>
        /// Both construction paths end here, so ElementType and Property always come from the
        /// snapshot.
        /// </summary>
        private MappingSettingCreated(
            ConfigurationDomainEventHeader header, MappingSetting.Snapshot snapshot)
        {
            Header = header;
            ConcreteData = snapshot;
            ElementType = snapshot.TypeKey;
            Property = snapshot.PropertyKey;
        }

        /// <summary>
        /// The snapshot is taken once, at construction, so changes made to the setting afterwards
        /// do not alter this event.
        /// </summary>
        public MappingSettingCreated(
            Draft draft,
            MappingSetting setting)
            :this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id),
                setting.MakeSnapshot()){ }

        public ConfigurationDomainEventHeader Header { get; }
        public MappingSetting.Snapshot ConcreteData { get; }

        public Guid MasterId => Header.MasterId;
        public Guid DraftId => Header.DraftId;
        public int BaseRevision => Header.BaseRevision;
        public int Sequence => Header.Sequence;
        public EventCategory Category => EventCategory;
        public int EventTypeId => EventType.Id;
        public string ElementType { get; }
        public string Property { get; }
        public IDomainEventData Data => ConcreteData;

        /// <summary>
        /// The category and type ids come from the static fields, not from the record, and the JSON
        /// must deserialize into a MappingSetting.Snapshot.
        /// </summary>
        public static MappingSettingCreated CreateFromRecord(
            Guid masterId,
            Guid draftId,
            int baseRevision,
            int sequence, 
            string json)
        {
            return new MappingSettingCreated(
                new ConfigurationDomainEventHeader(
                    masterId, draftId, baseRevision, sequence, 
                    EventCategory.Id, EventType.Id),
                MappingSetting.Snapshot.Deserialize(json));
        }
    }
}

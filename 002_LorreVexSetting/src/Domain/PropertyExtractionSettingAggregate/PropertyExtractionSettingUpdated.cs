/*
 * Domain event raised when a property extraction setting changes. It carries the setting's
 * snapshot, and its type and property keys come from that snapshot. The public constructor builds
 * the header from the draft. CreateFromRecord restores an event from stored master id, draft id,
 * revision, sequence and JSON. Either way the private constructor sets the keys, so they always
 * match the payload.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;

namespace LorreVex.Setting.Domain.PropertyExtractionSettingAggregate
{
    public class PropertyExtractionSettingUpdated: IConfigurationDomainEvent
    {
        public static readonly EventCategory EventCategory = EventCategory.PropertyExtractionSetting;
        public static readonly PropertyExtractionSettingDomainEventType EventType =
            PropertyExtractionSettingDomainEventType.Updated;

        private PropertyExtractionSettingUpdated(
            ConfigurationDomainEventHeader header, PropertyExtractionSetting.Snapshot snapshot)
        {
            Header = header;
            // The full snapshot is kept as Data so that the new state travels with the event.
            ConcreteData = snapshot;
            ElementType = snapshot.TypeKey;
            Property = snapshot.PropertyKey;
        }

        /// <summary>
        /// Snapshot taken at construction, so the event reflects the setting as it is when the
        /// event is raised.
        /// </summary>
        public PropertyExtractionSettingUpdated(
            Draft draft,
            PropertyExtractionSetting setting)
            :this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id),
                setting.MakeSnapshot()){ }
        
        public ConfigurationDomainEventHeader Header { get; }
        public PropertyExtractionSetting.Snapshot ConcreteData { get; }
        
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
        /// Only master, draft, revision, sequence and JSON come from the record; the category and
        /// type ids are fixed by the static fields.
        /// </summary>
        public static PropertyExtractionSettingUpdated CreateFromRecord(
            Guid masterId,
            Guid draftId,
            int baseRevision,
            int sequence, 
            string json)
        {
            return new PropertyExtractionSettingUpdated(
                new ConfigurationDomainEventHeader(
                    masterId, draftId, baseRevision, sequence, 
                    EventCategory.Id, EventType.Id),
                PropertyExtractionSetting.Snapshot.Deserialize(json));
        }
    }
}

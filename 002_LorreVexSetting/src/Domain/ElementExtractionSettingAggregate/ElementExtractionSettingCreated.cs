/*
 * Describes the event queued when an ElementExtractionSetting is created, carrying a full Snapshot
 * of it. ElementType is copied from the snapshot's TypeKey in the shared private constructor, so
 * it is set both for live events and for ones rebuilt from stored JSON.
 */
using MediatR;
using System;

namespace LorreVex.Setting.Domain.ElementExtractionSettingAggregate
{
    public class ElementExtractionSettingCreated : DomainEvent.IConfigurationDomainEvent
    {
        public static readonly DomainEvent.EventCategory EventCategory = DomainEvent.EventCategory.ElementExtractionSetting;
        public static readonly ElementExtractionSettingDomainEventType EventType = ElementExtractionSettingDomainEventType.Created;

        private ElementExtractionSettingCreated(DomainEvent.ConfigurationDomainEventHeader header, ElementExtractionSetting.Snapshot snapshot)
        {
            Header = header;
            ConcreteData = snapshot;
            ElementType = snapshot.TypeKey;
        }
        /// <summary>
        /// The snapshot is taken when the event is built; the setting queues this at the end of its
        /// constructor, after both logic settings are applied.
        /// </summary>
        public ElementExtractionSettingCreated(DraftAggregate.Draft draft, ElementExtractionSetting setting) : this(new DomainEvent.ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), setting.MakeSnapshot())
        {
        }

        public DomainEvent.ConfigurationDomainEventHeader Header { get; }
        public ElementExtractionSetting.Snapshot ConcreteData { get; }

        public Guid MasterId => Header.MasterId;
        public Guid DraftId => Header.DraftId;
        public int BaseRevision => Header.BaseRevision;
        public int Sequence => Header.Sequence;
        public DomainEvent.EventCategory Category => EventCategory;
        public int EventTypeId => EventType.Id;
        public string ElementType { get; }
        public DomainEvent.IDomainEventData Data => ConcreteData;

        /// <summary>
        /// Rebuilds from storage: the header takes category and type ids from the static fields,
        /// and the snapshot comes from the JSON.
        /// </summary>
        public static ElementExtractionSettingCreated CreateFromRecord(Guid masterId, Guid draftId, int baseRevision, int sequence, string json)
        {
            return new ElementExtractionSettingCreated(new DomainEvent.ConfigurationDomainEventHeader(masterId, draftId, baseRevision, sequence, EventCategory.Id, EventType.Id), ElementExtractionSetting.Snapshot.Deserialize(json));
        }

    }
}

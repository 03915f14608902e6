/*
 * Describes the event queued when an ElementExtractionSetting is updated, carrying the whole
 * Snapshot after the change rather than only what changed. PlayBackDomainEvent applies these
 * snapshots in order, matching on ElementType, which the private constructor copies from the
 * snapshot's TypeKey.
 */
using LorreVex.Setting.Domain.DomainEvent;
using MediatR;
using System;

namespace LorreVex.Setting.Domain.ElementExtractionSettingAggregate
{
    public class ElementExtractionSettingUpdated : IConfigurationDomainEvent
    {
        public static readonly EventCategory EventCategory = EventCategory.ElementExtractionSetting;
        public static readonly ElementExtractionSettingDomainEventType EventType = ElementExtractionSettingDomainEventType.Updated;

        private ElementExtractionSettingUpdated(ConfigurationDomainEventHeader header, ElementExtractionSetting.Snapshot snapshot)
        {
            Header = header;
            ConcreteData = snapshot;
            ElementType = snapshot.TypeKey;
        }
        /// <summary>
        /// Built inside Update after both Apply calls, so the snapshot reflects the new logic
        /// settings.
        /// </summary>
        public ElementExtractionSettingUpdated(DraftAggregate.Draft draft, ElementExtractionSetting setting) : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), setting.MakeSnapshot())
        {
        }

        public ConfigurationDomainEventHeader Header { get; }
        public ElementExtractionSetting.Snapshot ConcreteData { get; }

        public Guid MasterId => Header.MasterId;
        public Guid DraftId => Header.DraftId;
        public int BaseRevision => Header.BaseRevision;
        public int Sequence => Header.Sequence;
        public EventCategory Category => EventCategory;
        public int EventTypeId => EventType.Id;
        public string ElementType { get; }
        public IDomainEventData Data => ConcreteData;

        /// <summary>
        /// Rebuilds from a stored record; category and type ids come from the static fields, the
        /// snapshot from the JSON.
        /// </summary>
        public static ElementExtractionSettingUpdated CreateFromRecord(Guid masterId, Guid draftId, int baseRevision, int sequence, string json)
        {
            return new ElementExtractionSettingUpdated(new ConfigurationDomainEventHeader(masterId, draftId, baseRevision, sequence, EventCategory.Id, EventType.Id), ElementExtractionSetting.Snapshot.Deserialize(json));
        }
    }
}

/*
 * Domain event raised when a comparing setting is created, carrying a full snapshot of the new
 * setting as its data. The public constructor builds the header from the draft, which takes the
 * draft's next event sequence. CreateFromRecord rebuilds the event from stored header values and
 * the JSON that was written from Data.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;

namespace LorreVex.Setting.Domain.ComparingSettingAggregate
{
    public class ComparingSettingCreated : IConfigurationDomainEvent
    {
        public static readonly EventCategory EventCategory = EventCategory.ComparingSetting;

        public static readonly ComparingSettingDomainEventType EventType = ComparingSettingDomainEventType.Created;

        private ComparingSettingCreated(ConfigurationDomainEventHeader header, ComparingSetting.Snapshot snapshot)
        {
            Header = header;
            ConcreteData = snapshot;
            // Element type and property are copied from the snapshot, so replay filtering by type
            // and property key links this event to its setting.
            ElementType = snapshot.TypeKey;
            Property = snapshot.PropertyKey;
        }

        public ComparingSettingCreated(Draft draft, ComparingSetting setting) : this(
            new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id),
            setting.MakeSnapshot()
        )
        {
        }

        public ConfigurationDomainEventHeader Header { get; }

        public ComparingSetting.Snapshot ConcreteData { get; }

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
        /// Category and event type ids come from this class's constants, not from the record, so
        /// only rows of this event kind should be passed in.
        /// </summary>
        public static ComparingSettingCreated CreateFromRecord(Guid masterId, Guid draftId, int baseRevision, int sequence, string json)
        {
            return new ComparingSettingCreated(
                new ConfigurationDomainEventHeader(
                    masterId,
                    draftId,
                    baseRevision,
                    sequence,
                    EventCategory.Id,
                    EventType.Id
                ),
                ComparingSetting.Snapshot.Deserialize(json)
            );
        }
    }
}

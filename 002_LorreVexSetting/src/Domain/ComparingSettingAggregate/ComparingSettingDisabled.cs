/*
 * Domain event raised when a comparing setting is switched to NotCompare. A snapshot is taken only
 * to read the element type and property keys and is not stored. Data is
 * EmptyDomainEventData.Instance, so replay derives the new state from the event type alone.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;

namespace LorreVex.Setting.Domain.ComparingSettingAggregate
{
    public class ComparingSettingDisabled : IConfigurationDomainEvent
    {
        public static readonly EventCategory EventCategory = EventCategory.ComparingSetting;

        public static readonly ComparingSettingDomainEventType EventType = ComparingSettingDomainEventType.Disabled;

        private ComparingSettingDisabled(ConfigurationDomainEventHeader header, ComparingSetting.Snapshot snapshot)
        {
            Header = header;
            ElementType = snapshot.TypeKey;
            Property = snapshot.PropertyKey;
        }

        public ComparingSettingDisabled(Draft draft, ComparingSetting setting) : this(
            new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id),
            setting.MakeSnapshot()
        )
        {
        }

        public ConfigurationDomainEventHeader Header { get; }

        public Guid MasterId => Header.MasterId;

        public Guid DraftId => Header.DraftId;

        public int BaseRevision => Header.BaseRevision;

        public int Sequence => Header.Sequence;

        public EventCategory Category => EventCategory;

        public int EventTypeId => EventType.Id;

        public string ElementType { get; }

        public string Property { get; }

        /// <summary>
        /// Nothing about the logic or the previous state is persisted with this event.
        /// </summary>
        public IDomainEventData Data => EmptyDomainEventData.Instance;
    }
}

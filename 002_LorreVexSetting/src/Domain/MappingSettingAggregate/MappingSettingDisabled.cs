/*
 * Domain event raised when a mapping setting is disabled. It carries no payload: Data is the
 * shared empty instance. Only the type and property keys are taken from the setting's snapshot,
 * and PlayBackDomainEvent uses them to match the event to its setting.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;

namespace LorreVex.Setting.Domain.MappingSettingAggregate
{
    public class MappingSettingDisabled: IConfigurationDomainEvent
    {
        public static readonly EventCategory EventCategory = EventCategory.MappingSetting;
        public static readonly MappingSettingDomainEventType EventType =
            MappingSettingDomainEventType.Disabled;

        /// <summary>
        /// The snapshot is read only for its two keys and is not kept.
        /// </summary>
        private MappingSettingDisabled(
            ConfigurationDomainEventHeader header, MappingSetting.Snapshot snapshot)
        {
            Header = header;
            ElementType = snapshot.TypeKey;
            Property = snapshot.PropertyKey;
        }

        public MappingSettingDisabled(
            Draft draft,
            MappingSetting setting)
            :this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id),
                setting.MakeSnapshot()){ }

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
        /// No payload, because replaying this event only sets IsEnabled to false.
        /// </summary>
        public IDomainEventData Data => EmptyDomainEventData.Instance;
    }
}

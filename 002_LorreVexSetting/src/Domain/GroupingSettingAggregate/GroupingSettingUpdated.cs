/*
 * Domain event raised when a grouping setting is updated; it is published as a MediatR
 * notification and can be stored as a record. It carries the setting's snapshot and exposes the
 * snapshot's TypeKey and PropertyKey, so the event can be matched to an element type and property
 * without reading its data. The public constructor snapshots a live setting under a header built
 * from the draft. CreateFromRecord rebuilds the header from stored fields and deserializes the
 * snapshot from JSON.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;

namespace LorreVex.Setting.Domain.GroupingSettingAggregate;

public class GroupingSettingUpdated : IConfigurationDomainEvent, INotification
{
    public static readonly EventCategory EventCategory = EventCategory.GroupingSetting;
    public static readonly GroupingSettingDomainEventType EventType = GroupingSettingDomainEventType.Updated;

    private GroupingSettingUpdated(ConfigurationDomainEventHeader header, GroupingSetting.Snapshot snapshot)
    {
        Header = header;
        ConcreteData = snapshot;
        ElementType = snapshot.TypeKey;
        Property = snapshot.PropertyKey;
    }

    public GroupingSettingUpdated(Draft draft, GroupingSetting setting)
        : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), setting.MakeSnapshot()) { }

    public ConfigurationDomainEventHeader Header { get; }
    public GroupingSetting.Snapshot ConcreteData { get; }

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
    /// The stored JSON must deserialize into GroupingSetting.Snapshot; the category and event type
    /// ids come from this class's static fields, not from the record.
    /// </summary>
    public static GroupingSettingUpdated CreateFromRecord(Guid masterId,
                                                          Guid draftId,
                                                          int baseRevision,
                                                          int sequence,
                                                          string json)
    {
        return new GroupingSettingUpdated(
            new ConfigurationDomainEventHeader(masterId, draftId, baseRevision, sequence, EventCategory.Id, EventType.Id),
            GroupingSetting.Snapshot.Deserialize(json));
    }
}

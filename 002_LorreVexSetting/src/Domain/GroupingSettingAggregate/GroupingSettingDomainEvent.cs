/*
 * Defines the numbered event types for grouping settings and the Created, Enabled and Disabled
 * events raised by GroupingSetting. Each event builds its header from the draft, the
 * GroupingSetting category and its own type id, and copies the setting's TypeKey and PropertyKey
 * into ElementType and Property, which PlayBackDomainEvent uses to pick out events for one
 * setting. Created keeps the full snapshot as its data and can be rebuilt from a stored JSON
 * record; Enabled and Disabled take a snapshot only to read those keys and expose empty data.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using MediatR;

namespace LorreVex.Setting.Domain.GroupingSettingAggregate;

/// <summary>
/// The ids 1 to 4 are the EventTypeId values written into event headers.
/// </summary>
public class GroupingSettingDomainEventType : Share.Domain.Enumeration
{
    public GroupingSettingDomainEventType(int id, string name) : base(id, name)
    {
    }


    public static GroupingSettingDomainEventType Created = new GroupingSettingDomainEventType(1, "Created");
    public static GroupingSettingDomainEventType Updated = new GroupingSettingDomainEventType(2, "Updated");
    public static GroupingSettingDomainEventType Enabled = new GroupingSettingDomainEventType(3, "Enabled");
    public static GroupingSettingDomainEventType Disabled = new GroupingSettingDomainEventType(4, "Disabled");
}

public class GroupingSettingCreated : IConfigurationDomainEvent, INotification
{
    /// <summary>
    /// Shared by all instances; Category and EventTypeId return these, and both constructors put
    /// them into the header.
    /// </summary>
    public static readonly EventCategory EventCategory = EventCategory.GroupingSetting;
    public static readonly GroupingSettingDomainEventType EventType = GroupingSettingDomainEventType.Created;

    public ConfigurationDomainEventHeader Header { get; }

    /// <summary>
    /// Shared by the public constructor and CreateFromRecord, so ElementType and Property always
    /// come from the snapshot's keys.
    /// </summary>
    private GroupingSettingCreated(ConfigurationDomainEventHeader header, GroupingSetting.Snapshot snapshot)
    {
        Header = header;
        ConcreteData = snapshot;

        ElementType = snapshot.TypeKey;
        Property = snapshot.PropertyKey;
    }
    /// <summary>
    /// The snapshot is taken while this constructor runs, so it records the setting's state at the
    /// moment the event is raised.
    /// </summary>
    public GroupingSettingCreated(DraftAggregate.Draft draft, GroupingSetting setting)
        : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), setting.MakeSnapshot())
    {
    }

    public GroupingSetting.Snapshot ConcreteData { get; }


    public Guid MasterId => Header.MasterId;
    public Guid DraftId => Header.DraftId;
    public int BaseRevision => Header.BaseRevision;
    public int Sequence => Header.Sequence;
    public EventCategory Category => EventCategory;
    public int EventTypeId => EventType.Id;
    public IDomainEventData Data => ConcreteData;

    public string ElementType { get; }
    public string Property { get; }


    /// <summary>
    /// Rebuilds an event from a stored record: the header is made from the given values with this
    /// class's category and type ids, and the setting's state comes from deserializing the JSON
    /// snapshot.
    /// </summary>
    public static GroupingSettingCreated CreateFromRecord(Guid masterId,
                                                          Guid draftId,
                                                          int baseRevision,
                                                          int sequence,
                                                          string json)
    {
        return new GroupingSettingCreated(new ConfigurationDomainEventHeader(masterId, draftId, baseRevision, sequence, EventCategory.Id, EventType.Id),
                                          GroupingSetting.Snapshot.Deserialize(json));
    }
}

public class GroupingSettingDisabled : IConfigurationDomainEvent, INotification
{
    public static readonly EventCategory EventCategory = EventCategory.GroupingSetting;
    public static readonly GroupingSettingDomainEventType EventType = GroupingSettingDomainEventType.Disabled;

    public ConfigurationDomainEventHeader Header { get; }

    /// <summary>
    /// The snapshot is read only for its two keys and is not stored, which is why Data returns the
    /// empty instance.
    /// </summary>
    private GroupingSettingDisabled(ConfigurationDomainEventHeader header, GroupingSetting.Snapshot snapshot)
    {
        Header = header;

        ElementType = snapshot.TypeKey;
        Property = snapshot.PropertyKey;
    }
    public GroupingSettingDisabled(DraftAggregate.Draft draft, GroupingSetting setting)
        : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), setting.MakeSnapshot())
    {
    }


    public Guid MasterId => Header.MasterId;
    public Guid DraftId => Header.DraftId;
    public int BaseRevision => Header.BaseRevision;
    public int Sequence => Header.Sequence;
    public EventCategory Category => EventCategory;
    public int EventTypeId => EventType.Id;
    /// <summary>
    /// The new state lies in the event type alone, so no snapshot data is carried.
    /// </summary>
    public IDomainEventData Data => EmptyDomainEventData.Instance;

    public string ElementType { get; }
    public string Property { get; }
}

public class GroupingSettingEnabled : IConfigurationDomainEvent, INotification
{
    public static readonly EventCategory EventCategory = EventCategory.GroupingSetting;
    public static readonly GroupingSettingDomainEventType EventType = GroupingSettingDomainEventType.Enabled;

    public ConfigurationDomainEventHeader Header { get; }

    /// <summary>
    /// Like the Disabled event, only the snapshot's keys are kept.
    /// </summary>
    private GroupingSettingEnabled(ConfigurationDomainEventHeader header, GroupingSetting.Snapshot snapshot)
    {
        Header = header;

        ElementType = snapshot.TypeKey;
        Property = snapshot.PropertyKey;
    }
    public GroupingSettingEnabled(DraftAggregate.Draft draft, GroupingSetting setting)
        : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), setting.MakeSnapshot())
    {
    }


    public Guid MasterId => Header.MasterId;
    public Guid DraftId => Header.DraftId;
    public int BaseRevision => Header.BaseRevision;
    public int Sequence => Header.Sequence;
    public EventCategory Category => EventCategory;
    public int EventTypeId => EventType.Id;
    /// <summary>
    /// Carries no data; the setting's new state is given by the Enabled event type alone.
    /// </summary>
    public IDomainEventData Data => EmptyDomainEventData.Instance;

    public string ElementType { get; }
    public string Property { get; }
}

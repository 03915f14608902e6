/*
 * Domain event raised when an element type setting is created; it is published as a MediatR
 * notification and can be stored as a record. The public constructor builds a header from the
 * draft and snapshots the live setting. CreateFromRecord instead rebuilds the header from stored
 * fields and deserializes the snapshot from JSON. Both paths end in the private constructor, which
 * copies the snapshot's TypeKey into ElementType, the field PlayBackDomainEvent filters on.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;

namespace LorreVex.Setting.Domain.ElementTypeSettingAggregate;

public class ElementTypeSettingCreated : IConfigurationDomainEvent, INotification
{
    public static readonly EventCategory EventCategory = EventCategory.ElementTypeSetting;
    public static readonly ElementTypeSettingDomainEventType EventType = ElementTypeSettingDomainEventType.Created;

    private ElementTypeSettingCreated(ConfigurationDomainEventHeader header, ElementTypeSetting.Snapshot snapshot)
    {
        Header = header;
        ConcreteData = snapshot;
        ElementType = snapshot.TypeKey;
    }

    public ElementTypeSettingCreated(Draft draft, ElementTypeSetting setting)
        : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), setting.MakeSnapshot()) { }

    public ConfigurationDomainEventHeader Header { get; }
    public ElementTypeSetting.Snapshot ConcreteData { get; }

    public Guid MasterId => Header.MasterId;
    public Guid DraftId => Header.DraftId;
    public int BaseRevision => Header.BaseRevision;
    public int Sequence => Header.Sequence;
    public EventCategory Category => EventCategory;
    public int EventTypeId => EventType.Id;

    public string ElementType { get; }

    public IDomainEventData Data => ConcreteData;

    /// <summary>
    /// The JSON must be in the form Snapshot.Serialize produces; the category and event type ids
    /// come from this class's static fields, not from the record.
    /// </summary>
    public static ElementTypeSettingCreated CreateFromRecord(Guid masterId,
                                                             Guid draftId,
                                                             int baseRevision,
                                                             int sequence,
                                                             string json)
    {
        return new ElementTypeSettingCreated(
            new ConfigurationDomainEventHeader(masterId, draftId, baseRevision, sequence, EventCategory.Id, EventType.Id),
            ElementTypeSetting.Snapshot.Deserialize(json));
    }
}

/*
 * Domain event raised when an element type setting's execution type changes; it is published as a
 * MediatR notification and can be stored as a record. Its ConcreteData snapshot is what
 * PlayBackDomainEvent applies to a rebuilt setting. It is built either from a draft and the live
 * setting, or through CreateFromRecord from stored header fields and Snapshot JSON. Both routes
 * set ElementType from the snapshot's TypeKey.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;

namespace LorreVex.Setting.Domain.ElementTypeSettingAggregate;

public class ElementTypeSettingUpdated : IConfigurationDomainEvent, INotification
{
    public static readonly EventCategory EventCategory = EventCategory.ElementTypeSetting;
    public static readonly ElementTypeSettingDomainEventType EventType = ElementTypeSettingDomainEventType.Updated;

    private ElementTypeSettingUpdated(ConfigurationDomainEventHeader header, ElementTypeSetting.Snapshot snapshot)
    {
        Header = header;
        ConcreteData = snapshot;
        ElementType = snapshot.TypeKey;
    }

    /// <summary>
    /// The snapshot is taken here, so the event must be created after ExecutionType is assigned, as
    /// Update does.
    /// </summary>
    public ElementTypeSettingUpdated(Draft draft, ElementTypeSetting setting)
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

    public static ElementTypeSettingUpdated CreateFromRecord(Guid masterId,
                                                             Guid draftId,
                                                             int baseRevision,
                                                             int sequence,
                                                             string json)
    {
        return new ElementTypeSettingUpdated(
            new ConfigurationDomainEventHeader(masterId, draftId, baseRevision, sequence, EventCategory.Id, EventType.Id),
            ElementTypeSetting.Snapshot.Deserialize(json));
    }
}

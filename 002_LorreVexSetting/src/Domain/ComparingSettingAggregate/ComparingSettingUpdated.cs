/*
 * Domain event raised when a comparing setting is updated. Unlike the Enabled event, it keeps the
 * whole snapshot as its data, plus the type key and property key as ElementType and Property.
 * CreateFromRecord rebuilds it from stored header fields and the snapshot JSON.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;
using static LorreVex.Setting.Domain.ComparingSettingAggregate.ComparingSetting;

namespace LorreVex.Setting.Domain.ComparingSettingAggregate;

public class ComparingSettingUpdated : IConfigurationDomainEvent, INotification
{
    public static readonly EventCategory EventCategory = EventCategory.ComparingSetting;
    public static readonly ComparingSettingDomainEventType EventType = ComparingSettingDomainEventType.Updated;

    private ComparingSettingUpdated(ConfigurationDomainEventHeader header, Snapshot snapshot)
    {
        Header       = header;
        // ElementType and Property are read from the snapshot, so events rebuilt from JSON get
        // them from the stored data.
        ConcreteData = snapshot;
        ElementType  = snapshot.TypeKey;
        Property     = snapshot.PropertyKey;
    }
    /// <summary>
    /// The header records this draft, the ComparingSetting category and the Updated event id.
    /// </summary>
    public ComparingSettingUpdated(Draft draft, ComparingSetting setting) : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), setting.MakeSnapshot())
    {
    }
    //--------------------------------------------------------------
    public ConfigurationDomainEventHeader Header { get; }
    public Snapshot ConcreteData { get; }
    //--------------------------------------------------------------
    public Guid MasterId => Header.MasterId;
    public Guid DraftId => Header.DraftId;
    public int BaseRevision => Header.BaseRevision;
    public int Sequence => Header.Sequence;
    public EventCategory Category => EventCategory;
    public int EventTypeId => EventType.Id;
    //--------------------------------------------------------------
    public string ElementType { get; }
    public string Property { get; }
    /// <summary>
    /// Data exposes ConcreteData, so the serialized payload is the setting's full snapshot.
    /// </summary>
    public IDomainEventData Data => ConcreteData;
    //--------------------------------------------------------------
    public static ComparingSettingUpdated CreateFromRecord(Guid masterId, Guid draftId, int baseRevision,
                                                           int sequence, string json)
        => new(new ConfigurationDomainEventHeader(masterId, draftId, baseRevision, sequence, EventCategory.Id, EventType.Id),
               Snapshot.Deserialize(json));
}

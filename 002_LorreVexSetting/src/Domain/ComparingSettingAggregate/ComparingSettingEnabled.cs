/*
 * Domain event raised when a comparing setting is enabled. It keeps only the type key and property
 * key from the setting's snapshot, under ElementType and Property, and not the snapshot itself.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;
using static LorreVex.Setting.Domain.ComparingSettingAggregate.ComparingSetting;

namespace LorreVex.Setting.Domain.ComparingSettingAggregate;

public class ComparingSettingEnabled : IConfigurationDomainEvent, INotification
{
    public static readonly EventCategory EventCategory = EventCategory.ComparingSetting;
    public static readonly ComparingSettingDomainEventType EventType = ComparingSettingDomainEventType.Enabled;

    private ComparingSettingEnabled(ConfigurationDomainEventHeader header, Snapshot snapshot)
    {
        Header      = header;
        ElementType = snapshot.TypeKey;
        Property    = snapshot.PropertyKey;
    }
    /// <summary>
    /// The header is built from the draft, the ComparingSetting category and the Enabled event id.
    /// </summary>
    public ComparingSettingEnabled(Draft draft, ComparingSetting setting) : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), setting.MakeSnapshot())
    {
    }
    //--------------------------------------------------------------
    public ConfigurationDomainEventHeader Header { get; }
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
    /// The payload is the shared empty instance, so serializing this event's data yields an empty
    /// string.
    /// </summary>
    public IDomainEventData Data => Common.EmptyDomainEventData.Instance;
}

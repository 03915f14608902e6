/*
 * Domain event raised when a category comparison filter is created. It holds a header built from
 * the draft plus the filter's snapshot, and CreateFromRecord rebuilds the same event from stored
 * header fields and the snapshot JSON.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;

namespace LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;


public class CategoryComparisonFilterCreated : IConfigurationDomainEvent, INotification
{
    public static readonly EventCategory EventCategory = EventCategory.CategoryComparisonFilter;
    public static readonly CategoryComparisonFilterDomainEventType EventType = CategoryComparisonFilterDomainEventType.Created;

    private CategoryComparisonFilterCreated(ConfigurationDomainEventHeader header, CategoryComparisonFilter.Snapshot snapshot)
    {
        Header = header;
        ConcreteData = snapshot;
        // UniqueKey is derived from the snapshot, so a filter with TypeKey "A" and Category "B"
        // gets "A:B", the key PlayBackDomainEvent matches on.
        UniqueKey = CategoryComparisonFilter.MakeUniqueKey(snapshot.TypeKey, snapshot.Category);
    }
    
    /// <summary>
    /// The snapshot is taken when the event is built, and it copies the filter's three values, so
    /// later edits to the filter do not alter this event's data.
    /// </summary>
    public CategoryComparisonFilterCreated(Draft draft, CategoryComparisonFilter setting) : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), setting.MakeSnapshot())
    {
    }
    //--------------------------------------------------------------
    public ConfigurationDomainEventHeader Header { get; }
    public CategoryComparisonFilter.Snapshot ConcreteData { get; }
    //--------------------------------------------------------------
    public Guid MasterId => Header.MasterId;
    public Guid DraftId => Header.DraftId;
    public int BaseRevision => Header.BaseRevision;
    public int Sequence => Header.Sequence;
    public EventCategory Category => EventCategory;
    public int EventTypeId => EventType.Id;
    public string UniqueKey { get; }
    /// <summary>
    /// Data exposes the snapshot itself, whose Serialize writes it as JSON with Jil.
    /// </summary>
    public IDomainEventData Data => ConcreteData;
    //--------------------------------------------------------------
    public static CategoryComparisonFilterCreated CreateFromRecord(Guid masterId, Guid draftId, int baseRevision,
        int sequence, string json)
        => new CategoryComparisonFilterCreated(new ConfigurationDomainEventHeader(masterId, draftId, baseRevision, sequence, EventCategory.Id, EventType.Id),
            CategoryComparisonFilter.Snapshot.Deserialize(json));
}

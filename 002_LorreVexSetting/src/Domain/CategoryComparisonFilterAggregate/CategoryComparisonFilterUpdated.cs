/*
 * Domain event raised when a filter's flag changes, carrying a snapshot taken after the change;
 * CreateFromRecord rebuilds it from stored header fields and the snapshot JSON.
 * PlayBackDomainEvent applies its ConcreteData to a filter whose key matches UniqueKey.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;

namespace LorreVex.Setting.Domain.CategoryComparisonFilterAggregate
{
    public class CategoryComparisonFilterUpdated : IConfigurationDomainEvent, INotification
    {
        public static readonly EventCategory EventCategory = EventCategory.CategoryComparisonFilter;
        public static readonly CategoryComparisonFilterDomainEventType EventType = CategoryComparisonFilterDomainEventType.Updated;

        private CategoryComparisonFilterUpdated(ConfigurationDomainEventHeader header, CategoryComparisonFilter.Snapshot snapshot)
        {
            Header = header;
            ConcreteData = snapshot;
            // Same key rule as the Created event: the type key, a colon, then the category.
            UniqueKey = CategoryComparisonFilter.MakeUniqueKey(snapshot.TypeKey, snapshot.Category);
        }
        
        /// <summary>
        /// The header records this draft, the CategoryComparisonFilter category and the Updated id
        /// 2.
        /// </summary>
        public CategoryComparisonFilterUpdated(Draft draft, CategoryComparisonFilter setting) : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), setting.MakeSnapshot())
        {
        }
        //--------------------------------------------------------------
        public ConfigurationDomainEventHeader Header { get; }
        /// <summary>
        /// ConcreteData keeps the typed snapshot that ApplySnapshot reads, and Data exposes the
        /// same object through the common interface.
        /// </summary>
        public CategoryComparisonFilter.Snapshot ConcreteData { get; }
        //--------------------------------------------------------------
        public Guid MasterId => Header.MasterId;
        public Guid DraftId => Header.DraftId;
        public int BaseRevision => Header.BaseRevision;
        public int Sequence => Header.Sequence;
        /// <summary>
        /// Category returns the static EventCategory, which PlayBackDomainEvent compares before
        /// checking the key.
        /// </summary>
        public EventCategory Category => EventCategory;
        public int EventTypeId => EventType.Id;
        public string UniqueKey { get; }
        public IDomainEventData Data => ConcreteData;
        //--------------------------------------------------------------
        public static CategoryComparisonFilterUpdated CreateFromRecord(Guid masterId, Guid draftId, int baseRevision,
            int sequence, string json)
            => new CategoryComparisonFilterUpdated(new ConfigurationDomainEventHeader(masterId, draftId, baseRevision, sequence, EventCategory.Id, EventType.Id),
                CategoryComparisonFilter.Snapshot.Deserialize(json));
    }
}

/*
 * Common header of configuration domain events: the master and draft they belong to, the draft
 * revision they were based on, their order within the draft, and their category and type ids.
 */
using LorreVex.Setting.Domain.DraftAggregate;

namespace LorreVex.Setting.Domain.DomainEvent
{
    public class ConfigurationDomainEventHeader
    {
        public Guid MasterId { get; }
        public Guid DraftId { get; }
        public int BaseRevision { get; }
        public int Sequence { get; }
        public int EventCategoryId { get; }
        public int EventTypeId { get; }

        public ConfigurationDomainEventHeader(Draft draft, EventCategory category, int eventTypeId)
        {
            MasterId = draft.MasterId;
            DraftId = draft.Id;
            BaseRevision = draft.Revision;
            // Building a header from a draft calls NextEventSequence, so each event created this
            // way takes the next sequence number from that draft.
            Sequence = draft.NextEventSequence();
            EventCategoryId = category.Id;
            EventTypeId = eventTypeId;
        }

        /// <summary>
        /// Rebuilds a header from stored values without touching any draft.
        /// </summary>
        public ConfigurationDomainEventHeader(Guid masterId, Guid draftId, int baseRevision, int sequence, int categoryId, int eventTypeId)
        {
            MasterId = masterId;
            DraftId = draftId;
            BaseRevision = baseRevision;
            Sequence = sequence;
            EventCategoryId = categoryId;
            EventTypeId = eventTypeId;
        }
    }
}

/*
 * Describes the event queued when a Draft adds a revision, carrying the revision number it moved
 * to. It is built from a live draft or rebuilt from a stored header and a Jil JSON payload.
 */
using LorreVex.Setting.Domain.DomainEvent;
using MediatR;
using System;

namespace LorreVex.Setting.Domain.DraftAggregate
{
    public class RevisionAdded : IConfigurationDomainEvent
    {
        public static readonly EventCategory EventCategory = EventCategory.Draft;
        public static readonly DraftDomainEventType EventType = DraftDomainEventType.RevisionAdded;

        private RevisionAdded(ConfigurationDomainEventHeader header, RevisionAddedData data)
        {
            Header = header;
            ConcreteData = data;
        }
        /// <summary>
        /// Draft creates this after Revision++, so NewRevision is the incremented value; e.g.
        /// moving from revision 0 gives NewRevision 1.
        /// </summary>
        public RevisionAdded(Draft draft) : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), new RevisionAddedData { NewRevision = draft.Revision })
        {
        }

        public ConfigurationDomainEventHeader Header { get; }
        public RevisionAddedData ConcreteData { get; }

        public Guid MasterId => Header.MasterId;
        public Guid DraftId => Header.DraftId;
        public int BaseRevision => Header.BaseRevision;
        public int Sequence => Header.Sequence;
        public EventCategory Category => EventCategory;
        public int EventTypeId => EventType.Id;
        public IDomainEventData Data => ConcreteData;

        public static RevisionAdded CreateFromRecord(Guid masterId, Guid draftId, int baseRevision, int sequence, string json)
        {
            // Only the ids, base revision, sequence and JSON come from the record; category and
            // type ids come from the static fields.
            return new RevisionAdded(new ConfigurationDomainEventHeader(masterId, draftId, baseRevision, sequence, EventCategory.Id, EventType.Id), RevisionAddedData.Deserialize(json));
        }
    }

    public class RevisionAddedData : IDomainEventData
    {
        public int NewRevision { get; set; }

        /// <summary>
        /// Serializes only NewRevision with Jil; the header is not part of this JSON.
        /// </summary>
        public string Serialize()
        {
            return Jil.JSON.Serialize(this);
        }
        public static RevisionAddedData Deserialize(string json)
        {
            return Jil.JSON.Deserialize<RevisionAddedData>(json);
        }
    }
}

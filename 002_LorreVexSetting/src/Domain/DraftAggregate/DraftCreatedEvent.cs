/*
 * Describes the event queued when a Draft is constructed, pairing a shared header with a payload
 * that holds the draft's BaseVersion. It is built from a live draft or rebuilt from a stored
 * record whose JSON payload is parsed with Jil.
 */
using LorreVex.Setting.Domain.DomainEvent;
using MediatR;
using System;

namespace LorreVex.Setting.Domain.DraftAggregate
{
    public class DraftCreated : IConfigurationDomainEvent
    {
        public static readonly EventCategory EventCategory = EventCategory.Draft;
        public static readonly DraftDomainEventType EventType = DraftDomainEventType.Created;

        private DraftCreated(ConfigurationDomainEventHeader header, DraftCreatedData data)
        {
            Header = header;
            ConcreteData = data;
        }
        /// <summary>
        /// The header is built from the draft, and BaseVersion is read when the event is created,
        /// so later changes to the draft do not alter it.
        /// </summary>
        public DraftCreated(Draft draft) : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), new DraftCreatedData { BaseVersion = draft.BaseVersion })
        {
        }

        public ConfigurationDomainEventHeader Header { get; }
        public DraftCreatedData ConcreteData { get; }

        public Guid MasterId => Header.MasterId;
        public Guid DraftId => Header.DraftId;
        public int BaseRevision => Header.BaseRevision;
        public int Sequence => Header.Sequence;
        public EventCategory Category => EventCategory;
        public int EventTypeId => EventType.Id;
        public IDomainEventData Data => ConcreteData;

        /// <summary>
        /// Category and event type ids come from the static fields, not from the record; only the
        /// ids, base revision, sequence and JSON are taken from storage.
        /// </summary>
        public static DraftCreated CreateFromRecord(Guid masterId, Guid draftId, int baseRevision, int sequence, string json)
        {
            return new DraftCreated(new ConfigurationDomainEventHeader(masterId, draftId, baseRevision, sequence, EventCategory.Id, EventType.Id), DraftCreatedData.Deserialize(json));
        }
    }

    public class DraftCreatedData : IDomainEventData
    {
        public int BaseVersion { get; set; }

        public string Serialize()
        {
            return Jil.JSON.Serialize(this);
        }
        public static DraftCreatedData Deserialize(string json)
        {
            return Jil.JSON.Deserialize<DraftCreatedData>(json);
        }
    }
}

/*
 * Describes the event Draft queues after its own transitions assign a new State, carrying that
 * state's integer id; UndoRedo queues none. It is built from a live draft or rebuilt from a stored
 * header plus Jil JSON.
 */
using LorreVex.Setting.Domain.DomainEvent;
using MediatR;
using System;

namespace LorreVex.Setting.Domain.DraftAggregate
{
    public class DraftStateChanged : IConfigurationDomainEvent
    {
        public static readonly EventCategory EventCategory = EventCategory.Draft;
        public static readonly DraftDomainEventType EventType = DraftDomainEventType.StateChanged;

        private DraftStateChanged(ConfigurationDomainEventHeader header, DraftStateChangedData data)
        {
            Header = header;
            ConcreteData = data;
        }
        /// <summary>
        /// State.Id is read at construction, so Draft must assign State before creating this event,
        /// as each of its transitions does.
        /// </summary>
        public DraftStateChanged(Draft draft) : this(new ConfigurationDomainEventHeader(draft, EventCategory, EventType.Id), new DraftStateChangedData { State = draft.State.Id })
        {
        }

        public ConfigurationDomainEventHeader Header { get; }
        public DraftStateChangedData ConcreteData { get; }

        public Guid MasterId => Header.MasterId;
        public Guid DraftId => Header.DraftId;
        public int BaseRevision => Header.BaseRevision;
        public int Sequence => Header.Sequence;
        public EventCategory Category => EventCategory;
        public int EventTypeId => EventType.Id;
        public IDomainEventData Data => ConcreteData;

        public static DraftStateChanged CreateFromRecord(Guid masterId, Guid draftId, int baseRevision, int sequence, string json)
        {
            // Rebuilds from storage; category and type ids come from the static fields, the state
            // id from the JSON.
            return new DraftStateChanged(new ConfigurationDomainEventHeader(masterId, draftId, baseRevision, sequence, EventCategory.Id, EventType.Id), DraftStateChangedData.Deserialize(json));
        }
    }

    public class DraftStateChangedData : IDomainEventData
    {
        /// <summary>
        /// Holds the raw DraftState id; Deserialize returns the int without mapping it back to a
        /// DraftState instance.
        /// </summary>
        public int State { get; set; }

        public string Serialize()
        {
            return Jil.JSON.Serialize(this);
        }
        public static DraftStateChangedData Deserialize(string json)
        {
            return Jil.JSON.Deserialize<DraftStateChangedData>(json);
        }
    }
}

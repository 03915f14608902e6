/*
 * Flat, persistable form of a configuration domain event. The constructor copies the header fields
 * and routing keys from the event and stores its data as the string from
 * IDomainEventData.Serialize. For ComparingSettingCreated, that string is the snapshot JSON that
 * CreateFromRecord later deserializes. Property and UniqueKey stay null for events that keep the
 * interface defaults.
 */
using LorreVex.Setting.Domain.DraftAggregate;

namespace LorreVex.Setting.Domain.DomainEvent
{
    public class EventEntity
    {
        public Guid MasterId { get; protected set; }
        public Guid DraftId { get; protected set; }
        public int Sequence { get; protected set; }
        public int Category { get; protected set; }
        public int Type { get; protected set; }
        public string ElementType { get; protected set; }
        public string? Property { get; protected set; }
        public string? UniqueKey { get; protected set; }
        public string Data { get; protected set; }

        private EventEntity()
        {
        }

        public EventEntity(IConfigurationDomainEvent @event)
        {
            MasterId = @event.MasterId;
            DraftId = @event.DraftId;
            Sequence = @event.Sequence;
            Category = @event.Category.Id;
            Type = @event.EventTypeId;
            ElementType = @event.ElementType;
            Property = @event.Property;
            UniqueKey = @event.UniqueKey;
            Data = @event.Data.Serialize();
        }
    }
}

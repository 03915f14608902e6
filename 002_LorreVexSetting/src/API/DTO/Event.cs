/*
 * Read-only view of a stored domain event entity, keyed by master, draft and sequence, with its
 * category, type, target element and property, and data.
 */
using Domain = LorreVex.Setting.Domain;
using EventEntity = LorreVex.Setting.Domain.DomainEvent.EventEntity;

namespace LorreVex.Setting.API.DTO;

public class Event
{
	/// <summary>
	/// Setters are protected, so outside code can only fill an event through the entity
	/// constructor.
	/// </summary>
	public Guid MasterId { get; protected set; }
    public Guid DraftId { get; protected set; }
    public int Sequence { get; protected set; }
    public int Category { get; protected set; }
    public int Type { get; protected set; }
    public string ElementType { get; protected set; }
    public string Property { get; protected set; }
    public string UniqueKey { get; protected set; }
    public string Data { get; protected set; }

    /// <summary>
    /// Copies each field of the entity one to one; Category and Type stay numeric here.
    /// </summary>
    public Event(EventEntity eventEntity)
	{
		MasterId = eventEntity.MasterId;
		DraftId = eventEntity.DraftId;
		Sequence = eventEntity.Sequence;
		Category = eventEntity.Category;
		Type = eventEntity.Type;
		ElementType = eventEntity.ElementType;
		Property = eventEntity.Property;
		UniqueKey = eventEntity.UniqueKey;
		Data = eventEntity.Data;
	}
}

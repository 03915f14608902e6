/*
 * Contract for configuration domain events, published through MediatR as notifications.
 * ElementType, Property and UniqueKey default to null, so an event overrides only the keys it is
 * scoped by.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;

namespace LorreVex.Setting.Domain.DomainEvent
{
    public interface IConfigurationDomainEvent : INotification
    {
        Guid MasterId { get; }
        Guid DraftId { get; }

        int BaseRevision { get; }

        int Sequence { get; }

        EventCategory Category { get; }

        int EventTypeId { get; }

        string? ElementType => null;

        string? Property => null;

        string? UniqueKey => null;

        IDomainEventData Data { get; }
    }
}

using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using MediatR;

namespace LorreVex.Share.Domain
{
    /// <summary>
    /// Base of every entity: a Guid identity and the domain events raised since the last save.
    /// </summary>
    public abstract class Entity
    {
        private readonly List<INotification> _domainEvents = new List<INotification>();

        public Guid Id { get; protected set; }

        /// <summary>
        /// Never null; empty when nothing was raised. Not a column.
        /// </summary>
        [NotMapped]
        public IReadOnlyCollection<INotification> DomainEvents => _domainEvents.AsReadOnly();

        public void AddDomainEvent(INotification eventItem)
        {
            _domainEvents.Add(eventItem);
        }

        public void ClearDomainEvents()
        {
            _domainEvents.Clear();
        }
    }
}

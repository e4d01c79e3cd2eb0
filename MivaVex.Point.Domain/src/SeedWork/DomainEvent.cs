using System;

namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// Base for domain events: each gets its own id and the time it was raised.
    /// </summary>
    public abstract class DomainEvent : IDomainEvent
    {
        protected DomainEvent()
        {
            Id = Guid.NewGuid();
            OccurredOn = DateTime.UtcNow;
        }

        public Guid Id { get; }

        public DateTime OccurredOn { get; }
    }
}

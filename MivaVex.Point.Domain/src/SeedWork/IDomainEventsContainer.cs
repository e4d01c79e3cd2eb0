using System.Collections.Generic;

namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// Holds the domain events raised on it until the dispatcher takes and clears them.
    /// </summary>
    public interface IDomainEventsContainer
    {
        IReadOnlyCollection<DomainEvent> DomainEvents { get; }

        void ClearDomainEvents();
    }
}

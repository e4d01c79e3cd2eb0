using System.Collections.Generic;
using System.Linq;

namespace MivaVex.Point.Domain.SeedWork
{
    /// <summary>
    /// Base for entities: two entities of the same type are equal when their identity components
    /// are equal. Domain events raised on the entity are kept until cleared.
    /// </summary>
    public abstract class Entity : IDomainEventsContainer
    {
        private List<DomainEvent> _domainEvents;

        /// <summary>
        /// Null until the first event is added.
        /// </summary>
        public IReadOnlyCollection<DomainEvent> DomainEvents => _domainEvents?.AsReadOnly();

        protected void AddDomainEvent(DomainEvent domainEvent)
        {
            _domainEvents ??= new List<DomainEvent>();
            _domainEvents.Add(domainEvent);
        }

        public void ClearDomainEvents()
        {
            _domainEvents?.Clear();
        }

        protected abstract IEnumerable<object> GetIdentityComponents();

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            if (obj == null || obj.GetType() != GetType())
                return false;

            return GetIdentityComponents().SequenceEqual(((Entity) obj).GetIdentityComponents());
        }

        public override int GetHashCode()
        {
            return ValueObject.CombineHashCodes(GetIdentityComponents());
        }
    }
}

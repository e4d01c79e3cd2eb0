/*
 * Keeps an identity map of aggregate roots keyed by their runtime type plus id, alongside a
 * separate set of aggregates flagged as changed or removed. TrackChange both maps and flags an
 * aggregate, while TrackRemoval drops it from the map but still flags it. DomainEventsDispatcher
 * reads the flagged set, copies it and then calls ResetChangedAggregates.
 */
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Infrastructure.Shared.Domain
{
    internal class DefaultDomainAggregateTracker : IDomainAggregateTracker
    {
        private readonly Dictionary<TrackedEntityKey, IAggregateRoot> _allAggregateRoots =
            new Dictionary<TrackedEntityKey, IAggregateRoot>();

        private readonly HashSet<IAggregateRoot> _changedAggregateRoots = new HashSet<IAggregateRoot>();

        public TAggregate GetTracked<TAggregate>(TypedIdValueBase id) where TAggregate : IAggregateRoot
        {
            // Track keys on entity.GetType(), so this finds an entry only when TAggregate is the
            // exact runtime type; a miss leaves tracked null, which the cast passes through for
            // reference types.
            _allAggregateRoots.TryGetValue(new TrackedEntityKey(typeof(TAggregate), id), out var tracked);

            return (TAggregate) tracked;
        }

        public void Track(IAggregateRoot entity)
        {
            // The indexer overwrites, so tracking another instance with the same type and id
            // replaces the earlier one.
            _allAggregateRoots[new TrackedEntityKey(entity.GetType(), entity.Id)] = entity;
        }

        public void TrackRemoval(IAggregateRoot entity)
        {
            _allAggregateRoots.Remove(new TrackedEntityKey(entity.GetType(), entity.Id));
            // A removed aggregate stays in the changed set so its pending domain events still get
            // dispatched.
            _changedAggregateRoots.Add(entity);
        }

        public void TrackChange(IAggregateRoot entity)
        {
            Track(entity);
            _changedAggregateRoots.Add(entity);
        }

        public IEnumerable<IAggregateRoot> GetAllChangedAggregates()
        {
            // Returns the live set, not a copy; callers must copy it before ResetChangedAggregates
            // clears it.
            return _changedAggregateRoots;
        }

        public void ResetChangedAggregates()
        {
            _changedAggregateRoots.Clear();
        }

        private class TrackedEntityKey : ValueObject
        {
            public TrackedEntityKey(System.Type type, TypedIdValueBase id)
            {
                Type = type;
                Id = id;
            }

            public System.Type Type { get; }
            public TypedIdValueBase Id { get; }

            protected override IEnumerable<object> GetEqualityComponents()
            {
                yield return Type;
                yield return Id;
            }
        }
    }
}

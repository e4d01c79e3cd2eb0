/*
 * Collects the domain events raised by changed aggregates, including events held by nested
 * entities and collections found through reflection. It publishes them in-process through MediatR,
 * then maps each one to an integration event and enqueues it. The order matters: snapshot the
 * changed aggregates, reset the tracker, gather events, clear them on the entities, publish, and
 * enqueue last, so a publish failure means nothing is enqueued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MediatR;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Infrastructure.Shared.IntegrationEvents;

namespace MivaVex.Point.Infrastructure.Shared.Domain
{
    internal class DomainEventsDispatcher : IDomainEventsDispatcher
    {
        private readonly IMediator _mediator;
        private readonly IntegrationEventMapper _integrationEventMapper;
        private readonly IIntegrationEventService _integrationEventService;

        public DomainEventsDispatcher(
            IMediator mediator,
            IntegrationEventMapper integrationEventMapper,
            IIntegrationEventService integrationEventService)
        {
            _mediator = mediator;
            _integrationEventMapper = integrationEventMapper;
            _integrationEventService = integrationEventService;
        }

        public async Task DispatchEvents(IDomainAggregateTracker tracker)
        {
            // Only aggregates with their own non-empty DomainEvents list are kept, so an aggregate
            // whose only events sit on child entities is skipped; ToList copies the live set
            // before the reset below.
            var domainEntities = tracker.GetAllChangedAggregates().Where(x => x.DomainEvents != null && x.DomainEvents.Any()).ToList();
            // Resetting before publishing means any changes tracked while handlers run start a
            // fresh set.
            tracker.ResetChangedAggregates();

            var domainEvents = domainEntities
                .SelectMany(getAllDomainEvents)
                .ToList();

            // The events are already copied into a list, so clearing the entities does not empty
            // what is about to be published.
            domainEntities
                .ForEach(entity => entity.ClearDomainEvents());

            // Select is lazy; the publishes start when WhenAll enumerates them, and they run
            // concurrently.
            var tasks = domainEvents
                .Select(async (domainEvent) => { await _mediator.Publish(domainEvent); });

            await Task.WhenAll(tasks);

            // The mapper returns null for events without an integration counterpart; the loop
            // skips those.
            var integrationEvents = domainEvents.Select(domainEvent => _integrationEventMapper.FromDomainEvent(domainEvent));

            foreach (var integrationEvent in integrationEvents)
            {
                if (integrationEvent == null)
                    continue;

                // Enqueued one at a time, in the same order as the domain events.
                await _integrationEventService.EnqueueEvent(integrationEvent);
            }
        }

        /// <summary>
        /// A HashSet drops an event reached through more than one path, such as a field declared on
        /// both the type and its base.
        /// </summary>
        private IEnumerable<DomainEvent> getAllDomainEvents(IDomainEventsContainer domainEventsContainer)
        {
            var result = new HashSet<DomainEvent>();

            if (domainEventsContainer.DomainEvents != null)
            {
                result.AddRange(domainEventsContainer.DomainEvents);
            }

            FieldInfo[] fields = getAllFieldsInObject(domainEventsContainer);

            foreach (var field in fields)
            {
                appendAllDomainEventsFromField(domainEventsContainer, result, field);
            }

            return result;
        }

        private void appendAllDomainEventsFromField(IDomainEventsContainer domainEventsContainer,
            HashSet<DomainEvent> domainEvents, FieldInfo field)
        {
            // True when the field's type is Entity or a subclass of Entity.
            var isEntityField = typeof(Entity).IsAssignableFrom(field.FieldType);

            if (isEntityField)
            {
                // Child entities are walked recursively, so events on grandchildren are collected
                // too.
                var entity = field.GetValue(domainEventsContainer) as Entity;
                if (entity != null)
                    domainEvents.AddRange(getAllDomainEvents(entity).ToList());
            }

            // string is excluded because it is itself an IEnumerable of chars.
            if (field.FieldType != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(field.FieldType))
            {
                if (field.GetValue(domainEventsContainer) is System.Collections.IEnumerable enumerable)
                {
                    foreach (object item in enumerable)
                    {
                        // Items that are not event containers are ignored.
                        if (item is IDomainEventsContainer domainEvent)
                        {
                            domainEvents.AddRange(getAllDomainEvents(domainEvent));
                        }
                    }
                }
            }
        }

        private static FieldInfo[] getAllFieldsInObject(IDomainEventsContainer domainEventsContainer)
        {
            // Scans only the runtime type and its direct base, so private fields declared two or
            // more levels up are never seen; overlapping fields are harmless because results go
            // into a set.
            return domainEventsContainer.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Concat(domainEventsContainer.GetType().BaseType.GetFields(BindingFlags.Instance |
                                                                           BindingFlags.Public |
                                                                           BindingFlags.NonPublic))
                .ToArray();
        }
    }
}

/*
 * Turns a domain event into an IntegrationEvent by closing IntegrationEvent<> over the event's
 * runtime type and asking the injected resolver to build an instance of that type from the event.
 */
using System;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Infrastructure.Shared.Processing;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Infrastructure.Shared.IntegrationEvents
{
    public class IntegrationEventMapper
    {
        private readonly Func<Type, IDomainEvent, object> _resolver;

        public IntegrationEventMapper(Func<Type, IDomainEvent, object> integrationEventResolver)
        {
            _resolver = integrationEventResolver;
        }

        public IntegrationEvent FromDomainEvent(IDomainEvent domainEvent)
        {
            var genericType = typeof(IntegrationEvent<>);
            var genericIntegrationEventType = genericType.MakeGenericType(domainEvent.GetType());

            // For a domain event of type X, this asks for IntegrationEvent<X>; if the resolver
            // returns null or something else, the "as" cast yields null.
            var integrationEvent = _resolver(genericIntegrationEventType, domainEvent) as IntegrationEvent;

            return integrationEvent;
        }
    }
}

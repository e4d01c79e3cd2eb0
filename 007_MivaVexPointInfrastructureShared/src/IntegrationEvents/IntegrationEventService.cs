/*
 * Implements an outbox for integration events. EnqueueEvent serializes each event to JSON into an
 * IntegrationEvents row tagged with the context's current transaction scope, adding it to the
 * context without saving. PublishEventsToEventBus later loads the NotPublished rows for one
 * transaction and resolves each stored type name through the shared type cache. It deserializes
 * and publishes each event on the bus, saving every state change as it goes. Publishing relies on
 * EnqueueEvent having cached the event type in this process.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using Newtonsoft.Json;

namespace MivaVex.Point.Infrastructure.Shared.IntegrationEvents
{
    internal class IntegrationEventService : IIntegrationEventService, IIntegrationEventPublisher
    {
        private readonly PointDbContext _dbContext;
        private readonly IEventBus _eventBus;
        private readonly IntegrationEventsTypeCache _eventTypeCache;

        public IntegrationEventService(PointDbContext dbContext, IEventBus eventBus, IntegrationEventsTypeCache _eventTypeCache)
        {
            this._eventTypeCache = _eventTypeCache;
            _dbContext = dbContext;
            _eventBus = eventBus;
        }

        public Task EnqueueEvent(IntegrationEvent @event)
        {
            // Null events, as produced by the mapper for unmapped domain events, are ignored.
            if (@event == null)
                return Task.CompletedTask;

            // The type must be cached now because publishing deserializes by looking up the stored
            // full name in this cache.
            ensureEventTypeCached(@event);

            var integrationEventDto = mapToDto(@event);

            // Nothing is saved here; the row is written by whatever later SaveChanges the context
            // receives.
            _dbContext.IntegrationEvents.Add(integrationEventDto);

            return Task.CompletedTask;
        }

        private void ensureEventTypeCached(IntegrationEvent @event)
        {
            _eventTypeCache.Add(@event);
        }

        public async Task PublishEventsToEventBus(Guid transactionId)
        {
            // ToList loads the whole batch before the loop, so the SaveChangesAsync calls inside
            // do not run while the query is still being read.
            var eventsToPublish = _dbContext.IntegrationEvents.Where(x => x.TransactionId == transactionId && x.State == (int)IntegrationEventStateEnum.NotPublished).ToList();

            foreach (var integrationEventDto in eventsToPublish)
            {
                try
                {
                    // Each state change is saved straight away, so a crash leaves the row
                    // Publishing and it is not picked up again by this query.
                    await markoAsPublishing(integrationEventDto);
                    await publishToEventBus(integrationEventDto);
                    await markAsPublished(integrationEventDto);
                }
                catch
                {
                    // The failing row is saved as PublishedFailed and the exception is rethrown,
                    // so later rows in the batch are not attempted in this call.
                    await markAsFailed(integrationEventDto);
                    throw;
                }
            }
        }

        private async Task publishToEventBus(SecurityManager.DataLayer.IntegrationEvent integrationEventDto)
        {
            // Uses the full type name stored at enqueue time to pick the concrete type for
            // deserialization.
            var contentObject = deserializeJsonContent(integrationEventDto.Content, _eventTypeCache.Get(integrationEventDto.EventTypeFullName));

            // The cast throws unless the deserialized event is a ServiceBusEvent.
            await _eventBus.Publish((ServiceBusEvent)contentObject);
        }

        private async Task markAsFailed(SecurityManager.DataLayer.IntegrationEvent integrationEventDto)
        {
            integrationEventDto.State = (int)IntegrationEventStateEnum.PublishedFailed;
            await _dbContext.SaveChangesAsync();
        }

        private async Task markAsPublished(SecurityManager.DataLayer.IntegrationEvent integrationEventDto)
        {
            integrationEventDto.State = (int)IntegrationEventStateEnum.Published;
            await _dbContext.SaveChangesAsync();
        }

        private async Task markoAsPublishing(SecurityManager.DataLayer.IntegrationEvent integrationEventDto)
        {
            integrationEventDto.State = (int)IntegrationEventStateEnum.Publishing;
            await _dbContext.SaveChangesAsync();
        }

        private IntegrationEvent deserializeJsonContent(string content, Type type)
        {
            return JsonConvert.DeserializeObject(content, type) as IntegrationEvent;
        }

        private SecurityManager.DataLayer.IntegrationEvent mapToDto(IntegrationEvent @event)
        {
            // Every occurrence of "IntegrationEvent" is removed, so a type named
            // UserCreatedIntegrationEvent is stored as UserCreated.
            var eventTypeName = @event.GetType().Name.Replace("IntegrationEvent", "");

            // Create builds an entity instance for this set but does not add it; EnqueueEvent adds
            // it.
            var integrationEventDto = _dbContext.IntegrationEvents.Create();
            integrationEventDto.EventTypeName = eventTypeName;
            integrationEventDto.EventTypeFullName = @event.GetType().FullName;
            integrationEventDto.CorrelationId = @event.CorrelationId;
            integrationEventDto.OriginatingDomain = @event.OriginatingDomain;
            integrationEventDto.CreationDate = @event.CreationDate;
            integrationEventDto.EventId = @event.Id;
            // Without an active scope the row gets Guid.Empty and is only found by publishing for
            // Guid.Empty.
            integrationEventDto.TransactionId = _dbContext.IntegrationEventsScope ?? Guid.Empty;
            integrationEventDto.Content = JsonConvert.SerializeObject(@event);

            return integrationEventDto;
        }
    }
}

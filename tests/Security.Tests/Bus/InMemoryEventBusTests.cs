/*
 * Checks that InMemoryEventBus sends an event to handlers subscribed for its own type or a base
 * type, and not to handlers for unrelated types.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.Point.AzureServiceBus;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using Unity;
using Xunit;

namespace Security.Tests.Bus
{
    public class InMemoryEventBusTests
    {
        private class BaseEvent : ServiceBusEvent
        {
        }

        private class DerivedEvent : BaseEvent
        {
        }

        private class OtherEvent : ServiceBusEvent
        {
        }

        /// <summary>
        /// Implements the interface explicitly and records into a static list, since the bus is
        /// given only the handler type.
        /// </summary>
        private class RecordingHandler : IEventBusHandler<BaseEvent>
        {
            public static readonly List<Guid> Handled = new List<Guid>();

            Task IEventBusHandler<BaseEvent>.Handle(BaseEvent @event)
            {
                Handled.Add(@event.Id);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task EventReachesTheHandlersSubscribedForItsTypeOrABaseType()
        {
            // Resolved from an empty Unity container, which builds the concrete type directly.
            var bus = new UnityContainer().Resolve<InMemoryEventBus>();
            bus.Subscribe(typeof(BaseEvent), typeof(RecordingHandler));
            var derived = new DerivedEvent();

            await bus.Publish(derived);
            // OtherEvent does not derive from BaseEvent, so Handled ends with only the derived
            // event's id.
            await bus.Publish(new OtherEvent());

            Assert.Equal(new[] { derived.Id }, RecordingHandler.Handled);
        }
    }
}

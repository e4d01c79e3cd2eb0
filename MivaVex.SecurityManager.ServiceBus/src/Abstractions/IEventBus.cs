using System;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.ServiceBus.Abstractions
{
    /// <summary>
    /// Hands events to the handlers subscribed for their type.
    /// </summary>
    public interface IEventBus
    {
        Task Publish(ServiceBusEvent @event);

        /// <summary>
        /// Each published event of eventType (or of a type derived from it) reaches a new
        /// handlerType, whose Handle method takes the event.
        /// </summary>
        void Subscribe(Type eventType, Type handlerType);
    }
}

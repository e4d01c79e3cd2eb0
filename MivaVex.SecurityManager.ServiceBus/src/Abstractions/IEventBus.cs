using System;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.ServiceBus.Abstractions
{
    /// <summary>
    /// Carries events to the handlers subscribed to their type.
    /// </summary>
    public interface IEventBus
    {
        Task Publish(ServiceBusEvent @event);

        void Subscribe(Type eventType, Type handlerType);
    }
}

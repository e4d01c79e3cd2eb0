using System.Threading.Tasks;

namespace MivaVex.SecurityManager.ServiceBus.Abstractions
{
    /// <summary>
    /// Handles one kind of event that the event bus delivers.
    /// </summary>
    public interface IEventBusHandler<in TEvent> where TEvent : ServiceBusEvent
    {
        Task Handle(TEvent @event);
    }
}

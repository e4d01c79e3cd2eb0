using System.Threading.Tasks;

namespace MivaVex.Point.Application.SeedWork.IntegrationEvents
{
    /// <summary>
    /// Queues an integration event to be stored with the current unit of work and published later.
    /// </summary>
    public interface IIntegrationEventService
    {
        Task EnqueueEvent(IntegrationEvent @event);
    }
}

/*
 * Handles one integration event type; the returned Task completes when handling ends.
 */
using System.Threading.Tasks;

namespace MivaVex.Point.Application.SeedWork.IntegrationEvents
{
    public interface IIntegrationEventHandler<in TIntegrationEvent>
        where TIntegrationEvent : IntegrationEvent
    {
        Task Handle(TIntegrationEvent @event);
    }
}

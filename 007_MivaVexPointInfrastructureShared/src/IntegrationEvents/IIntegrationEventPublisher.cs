/*
 * Contract for publishing to the event bus the integration events recorded under a transaction id.
 */
using System;
using System.Threading.Tasks;

namespace MivaVex.Point.Infrastructure.Shared.IntegrationEvents
{
	public interface IIntegrationEventPublisher
	{
		Task PublishEventsToEventBus(Guid transactionId);
	}
}

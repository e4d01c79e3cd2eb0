/*
 * Contract for dispatching the domain events of the aggregates a tracker holds.
 */
using System.Threading.Tasks;

namespace MivaVex.Point.Infrastructure.Shared.Domain
{
	public interface IDomainEventsDispatcher
	{
		Task DispatchEvents(IDomainAggregateTracker tracker);
	}
}

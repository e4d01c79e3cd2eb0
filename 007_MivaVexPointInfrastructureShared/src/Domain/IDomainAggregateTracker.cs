/*
 * Contract for the record a unit of work keeps of aggregates. It looks up loaded aggregates by id,
 * collects changed ones for commit and clears them, and records removals.
 */
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;

namespace MivaVex.Point.Infrastructure.Shared.Domain
{
	public interface IDomainAggregateTracker
	{
		TAggregate GetTracked<TAggregate>(TypedIdValueBase id)
			where TAggregate : IAggregateRoot;

		void Track(IAggregateRoot entity);
		void TrackChange(IAggregateRoot entity);
		IEnumerable<IAggregateRoot> GetAllChangedAggregates();
		void ResetChangedAggregates();
		void TrackRemoval(IAggregateRoot entity);
	}
}

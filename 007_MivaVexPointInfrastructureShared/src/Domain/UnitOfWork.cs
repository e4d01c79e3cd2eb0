/*
 * Saves a unit of work in four steps. It dispatches domain events from the tracker, opens the
 * context's integration-events scope, raises the AggregateVersion column on each changed
 * aggregate's EF row, and then calls SaveChanges. Repositories register aggregate-to-EF type pairs
 * through EnsureMapping, and handleVersion uses these to find each row. Database errors are turned
 * into repository exceptions, and the scope is always closed in finally.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Infrastructure.Shared.Database;

namespace MivaVex.Point.Infrastructure.Shared.Domain
{
	public class UnitOfWork : IUnitOfWork
	{
		private readonly IDomainEventsDispatcher _domainEventsDispatcher;
		private readonly PointDbContext _dbContext;
		private readonly IDomainAggregateTracker _tracker;
		/// <summary>
		/// Keys are exact runtime types, because handleVersion looks them up with GetType.
		/// </summary>
		private readonly Dictionary<Type, Type> _aggregateTypeToEfTypeMappings = new Dictionary<Type, Type>();

		public const string AggregateVersionDbFieldName = "AggregateVersion";
		
		public UnitOfWork(IDomainEventsDispatcher domainEventsDispatcher, PointDbContext dbContext)
		{
			_tracker = new DefaultDomainAggregateTracker();
			_domainEventsDispatcher = domainEventsDispatcher;
			_dbContext = dbContext;
		}

		public IDomainAggregateTracker Tracker => _tracker;

		public PointDbContext DbContext => _dbContext;

		public async Task<int> Commit(CancellationToken cancellationToken = default)
		{
			// Events are dispatched before the changed aggregates are read and versioned.
			await _domainEventsDispatcher.DispatchEvents(_tracker);
			_dbContext.StartIntegrationEventsScope();

			var aggregateRoots = _tracker.GetAllChangedAggregates();

			foreach (var aggregateRoot in aggregateRoots)
			{
				handleVersion(aggregateRoot);
			}

			try
			{
				var changes = _dbContext.SaveChanges();
				// The changed list is cleared only after a successful save, so a failed commit
				// leaves it in place.
				_tracker.ResetChangedAggregates();
				return changes;
			}
			catch (DbUpdateConcurrencyException e)
			{
				throw new OptimisticConcurrencyRepositoryException(e);
			}
			catch (DbUpdateException e)
			{
				// The innermost exception is inspected, so SQL constraint errors can be told
				// apart.
				var baseEx = e.GetBaseException();
				switch (baseEx)
				{
					case SqlException sqlEx when sqlEx.IsUniqueConstraintViolation():
						throw new BadRequestRepositoryException(sqlEx);

					case SqlException sqlEx when sqlEx.IsForeignKeyViolation():
						throw new ForeignKeyViolationException(sqlEx);
					
					default:
						throw new RepositoryException(e);
				}
			}
			catch (Exception e)
			{
				throw new RepositoryException(e);
			}
			finally
			{
				_dbContext.EndIntegrationEventsScope();
			}
		}
		//handles setting the aggregate version column in the EF dto
		private void handleVersion(IAggregateRoot aggregateRoot)
		{
            _aggregateTypeToEfTypeMappings.TryGetValue(aggregateRoot.GetType(), out var efType);
            if (efType == null)
            {
                throw new InvalidOperationException(
                    "Aggregate not mapped to Entity Framework type");
            }
            
			// Find reads the row from the database if the context isn't tracking it yet.
			var efAggregate = DbContext.Set(efType).Find(aggregateRoot.Id.Value);
			var dbEntityEntry = _dbContext.Entry(efAggregate);

			// Rows being deleted get no version bump.
			if (dbEntityEntry.State == EntityState.Deleted)
			{
				return;
			}
			
			object currentVersion;
			try
			{
				// The indexer throws ArgumentException when the EF type has no such property.
				currentVersion = dbEntityEntry.CurrentValues[AggregateVersionDbFieldName];
			}
			catch (ArgumentException)
			{
				throw new InvalidOperationException(
					"All aggregates should have an AggregateVersion int field in the database");
			}

			// Example: a new row gets version 1, and an existing row at version 4 is saved as 5.
			if (dbEntityEntry.State == EntityState.Added)
			{
				dbEntityEntry.CurrentValues[AggregateVersionDbFieldName] = 1;
			}
			else
			{
				dbEntityEntry.CurrentValues[AggregateVersionDbFieldName] = ((int) currentVersion) + 1;
			}
		}

		public void EnsureMapping<TAggregate, TEfEntity>()
		{
			// Registering the same aggregate type again overwrites the earlier entry.
			_aggregateTypeToEfTypeMappings[typeof(TAggregate)] = typeof(TEfEntity);
		}
	}
}

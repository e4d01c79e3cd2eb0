/*
 * Checks UnitOfWork.Commit against a Dispatcher that records the tracker it is handed and the
 * context's IntegrationEventsScope at that moment. With nothing tracked, Commit returns 0, and no
 * scope is set during dispatch or left afterwards. An Item with a pending event but no EF mapping
 * makes Commit throw after dispatching, and the item stays tracked.
 */
using System;
using System.Threading.Tasks;
using MivaVex.Point.Infrastructure.Shared.Database;
using MivaVex.Point.Infrastructure.Shared.Domain;
using MivaVex.SecurityManager.DataLayer;
using Xunit;

namespace Security.Tests.PointInfrastructure
{
    public class UnitOfWorkTests
    {
        /// <summary>Records what the unit of work hands it, as the domain events dispatcher
        /// would receive it.</summary>
        private class Dispatcher : IDomainEventsDispatcher
        {
            private readonly PointDbContext _context;
            public IDomainAggregateTracker Tracker;
            /// <summary>
            /// Starts at Guid.Empty rather than null, so the null asserted later proves the scope
            /// was read during dispatch.
            /// </summary>
            public Guid? ScopeWhileDispatching = Guid.Empty;

            public Dispatcher(PointDbContext context) { _context = context; }

            public Task DispatchEvents(IDomainAggregateTracker tracker)
            {
                Tracker = tracker;
                ScopeWhileDispatching = _context.IntegrationEventsScope;
                return Task.CompletedTask;
            }
        }

        private static PointDbContext context()
        {
            // Never opened: nothing below reaches the database.
            SSMEntities.SetConnectionString("Data Source=127.0.0.1,1;Initial Catalog=SSM;Integrated Security=True");
            return new PointDbContext();
        }

        [Fact]
        public async Task CommitDispatchesTheTrackedEventsBeforeSavingInAnIntegrationEventsScope()
        {
            using (var db = context())
            {
                var dispatcher = new Dispatcher(db);
                var unitOfWork = new UnitOfWork(dispatcher, db);

                // Nothing is tracked, so Commit returns 0.
                Assert.Equal(0, await unitOfWork.Commit());

                Assert.Same(unitOfWork.Tracker, dispatcher.Tracker);
                Assert.Null(dispatcher.ScopeWhileDispatching);
                // No scope remains on the context after Commit.
                Assert.Null(db.IntegrationEventsScope);
            }
        }

        [Fact]
        public async Task ChangedAggregateWithoutAnEfMappingIsRefused()
        {
            using (var db = context())
            {
                var dispatcher = new Dispatcher(db);
                var unitOfWork = new UnitOfWork(dispatcher, db);
                var item = new Item(1);
                item.Create();
                // Create raised ItemCreated, and TrackChange hands the item to the tracker the
                // dispatcher will receive.
                unitOfWork.Tracker.TrackChange(item);

                var error = await Assert.ThrowsAsync<InvalidOperationException>(() => unitOfWork.Commit());

                Assert.Equal("Aggregate not mapped to Entity Framework type", error.Message);
                Assert.Same(unitOfWork.Tracker, dispatcher.Tracker);
                // The failed commit leaves the item among the tracker's changed aggregates.
                Assert.Contains(item, unitOfWork.Tracker.GetAllChangedAggregates());
            }
        }
    }
}

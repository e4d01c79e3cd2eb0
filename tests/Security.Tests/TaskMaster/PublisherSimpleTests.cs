/*
 * Exercises the scheduling rules of PublisherSimple by subclassing it with statuses held in a
 * list. The subclass supplies the statuses, changes their sync status in place, and records each
 * publish as "id:priority" instead of sending a command. Because status changes land on the same
 * objects the base class reads, a second run sees the effects of the first. This lets the tests
 * check both which items get published and that nothing is published twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster.Models;
using MivaVex.SecurityManager.TaskMaster.Publishers;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using Xunit;

namespace Security.Tests.TaskMaster
{
    public class PublisherSimpleTests
    {
        /// <summary>
        /// Discards every telemetry event so the base constructor gets a working service without
        /// any output.
        /// </summary>
        private class NoTelemetry : IApplicationTelemetryService
        {
            public void TrackEvent(ApplicationTelemetryEvent @event)
            {
            }

            public void Flush()
            {
            }
        }

        /// <summary>
        /// The publisher's rules over statuses held in memory instead of the database.
        /// </summary>
        private class InMemoryPublisher : PublisherSimple
        {
            public readonly List<RefreshStatusSimple> Statuses = new List<RefreshStatusSimple>();
            public readonly List<string> Published = new List<string>();

            public InMemoryPublisher() : base(new NoTelemetry())
            {
            }

            /// <summary>
            /// Returns the live list, so updates made during one run are visible to the next.
            /// </summary>
            protected override IEnumerable<RefreshStatusBase<int>> GetRefreshStatuses() => Statuses;

            protected override void UpdateSyncStatus(RefreshStatusBase<int> refreshStatus, SyncStatusEnum newSyncStatus)
            {
                // Changes the object in place; this is how the second call in the first test sees
                // that item 4 is already Scheduled.
                refreshStatus.SyncStatus = newSyncStatus;
            }

            protected override void PublishCommand(RefreshStatusBase<int> refreshStatus, ICommandBus commandBus, int priority = 0)
            {
                Published.Add($"{refreshStatus.Id}:{priority}");
            }
        }

        /// <summary>
        /// A null hoursSinceRefresh means never refreshed (LastRefresh is null). Otherwise
        /// LastRefresh is set that many hours before the current UTC time, e.g. 25 gives a time one
        /// day and one hour ago.
        /// </summary>
        private static RefreshStatusSimple status(int id, SyncStatusEnum syncStatus, double? hoursSinceRefresh)
        {
            return new RefreshStatusSimple
            {
                Id = id,
                SyncStatus = syncStatus,
                LastRefresh = hoursSinceRefresh.HasValue ? DateTime.UtcNow.AddHours(-hoursSinceRefresh.Value) : (DateTime?)null
            };
        }

        [Fact]
        public void PublishesNeverQueuedAndStuckItemsOnceAndLeavesRunningAndIdleOnes()
        {
            var publisher = new InMemoryPublisher();
            // The four items cover an idle item refreshed 30 hours ago, a run started 1 hour ago,
            // a run left for 25 hours, and an item never queued.
            publisher.Statuses.AddRange(new[]
            {
                status(1, SyncStatusEnum.Idle, 30),
                status(2, SyncStatusEnum.Running, 1),
                status(3, SyncStatusEnum.Running, 25),
                status(4, SyncStatusEnum.NotQueued, null),
            });

            publisher.ProcessAndPublishCommands(null);
            // The second run must add nothing, so each item published in the first run has to
            // leave the state that got it published.
            publisher.ProcessAndPublishCommands(null);

            // Never refreshed first; a stuck run past the 24-hour threshold is published again.
            Assert.Equal(new[] { "4:9", "3:0" }, publisher.Published);
            Assert.Equal(SyncStatusEnum.Scheduled, publisher.Statuses.Single(x => x.Id == 4).SyncStatus);
        }

        [Fact]
        public void PriorityRefreshPublishesAtTopPriorityUnlessAlreadyQueued()
        {
            var publisher = new InMemoryPublisher();
            publisher.Statuses.Add(status(1, SyncStatusEnum.Idle, 2));
            publisher.Statuses.Add(status(2, SyncStatusEnum.Queued, 2));

            // The idle item is published at priority 10. The already-queued item is skipped, so
            // there is no second entry.
            publisher.RequestPriorityRefresh(null, 1, true);
            publisher.RequestPriorityRefresh(null, 2, true);

            Assert.Equal(new[] { "1:10" }, publisher.Published);
            // The manual flag passed to the request is stored on the item's status.
            Assert.True(publisher.Statuses[0].IsManualTriggered);
        }
    }
}

/*
 * Chooses which refresh rows need a command on each pass and keeps an in-memory record of what it
 * published, so that rows left waiting too long are published again. ProcessAndPublishCommands
 * merges rows chosen by database status with stale rows from its own record, then sorts them and
 * hands them to the subclass's PublishCommands. After each publish the subclass calls
 * UpdateLookup, and the record is kept per instance.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.TaskMaster.Models;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;

namespace MivaVex.SecurityManager.TaskMaster.Publishers
{

public abstract class PublisherBase<T> : IPublisher where T : struct, IEquatable<T>
    {
        private readonly IApplicationTelemetryService _applicationTelemetryService;
        /// <summary>
        /// Maps a row Id to the status it was published or last seen with and the time that state
        /// began. UpdateLookup adds entries, and GetOwnStatusesToRefresh removes them once a row
        /// leaves Scheduled, Queued or Cancelled.
        /// </summary>
        private readonly Dictionary<T, PublishedItemSyncState> _publishedItemSyncStateLookup;
        protected string _publisherType;

        protected PublisherBase(IApplicationTelemetryService applicationTelemetryService)
        {
            _applicationTelemetryService = applicationTelemetryService;
            _publishedItemSyncStateLookup = new Dictionary<T, PublishedItemSyncState>();
        }

        public void ProcessAndPublishCommands(ICommandBus commandBus)
        {
            // Get the requests to analyze
            var refreshStatuses = GetRefreshStatuses().ToList();
            
            //these are the separate checks
            var ownStatusesNeedingRefresh = GetOwnStatusesToRefresh(refreshStatuses);
            var filteredStatuses = refreshStatuses.Where(ShouldRefreshObject).ToList();

            //do separate checks and then join them here, and remove duplicates

            var combinedFilteredStatuses = ownStatusesNeedingRefresh.Where(ownStatus => filteredStatuses.All(filteredStatus => !filteredStatus.Id.Equals(ownStatus.Id)));
            // Only own-tracked rows whose Id is not already in filteredStatuses are added, so a
            // row chosen by both checks is published once.
            filteredStatuses.AddRange(combinedFilteredStatuses);

            // Do nothing else if there is nothing to do
            if (!filteredStatuses.Any())
            {
                return;
            }
            
            // Sort the results
            filteredStatuses.Sort();
            PublishCommands(filteredStatuses, commandBus);
        }

        /// <summary>
        /// Sends one CommandPublisherCommandPublished event. Its Command property is
        /// _publisherType, so each subclass sets that field in its constructor.
        /// </summary>
        protected void writeTelemetry(string id, string status)
        {
            _applicationTelemetryService.TrackEvent(ApplicationTelemetryEvent
                .Create("CommandPublisherCommandPublished")
                .WithProperty("Time", DateTime.UtcNow)
                .WithProperty("Command", _publisherType)
                .WithProperty("ObjectId", id)
                .WithProperty("SyncStatus", status)
            );
        }

        /// <summary>
        /// Publishes one row at once, outside the timer pass. A missing Id, or a row already
        /// Cancelled or Queued, is ignored. Marking the row Queued makes PublisherSimple store
        /// Queued and gives it priority 10 in CalculatePriority.
        /// </summary>
        public void RequestPriorityRefresh(ICommandBus commandBus, T statusId, bool isManualTriggered)
        {
            var refreshStatus = GetRefreshStatuses().FirstOrDefault(x => x.Id.Equals(statusId));

            if (refreshStatus == null || refreshStatus.SyncStatus == SyncStatusEnum.Cancelled || refreshStatus.SyncStatus == SyncStatusEnum.Queued)
            {
               return;
            }
            
            refreshStatus.SyncStatus = SyncStatusEnum.Queued;
            refreshStatus.IsManualTriggered = isManualTriggered;
            
            PublishCommands(new List<RefreshStatusBase<T>> {refreshStatus}, commandBus);
        }

        /// <summary>
        /// Returns waiting rows (Scheduled, Queued or Cancelled) that have no entry yet, or whose
        /// entry is at least JobQueuedDurationThresholdHours old. Example with a 24-hour threshold:
        /// a row published as Scheduled at 08:00 and still Scheduled at 08:00 the next day gives 24
        /// &gt;= 24. Its entry is then dropped and the row is returned for re-publishing.
        /// </summary>
        private List<RefreshStatusBase<T>> GetOwnStatusesToRefresh(IEnumerable<RefreshStatusBase<T>> refreshStatuses)
        {
            var statusesToQueue = new List<RefreshStatusBase<T>>();

            foreach (var status in refreshStatuses)
            {
                if (status.SyncStatus != SyncStatusEnum.Scheduled &&
                    status.SyncStatus != SyncStatusEnum.Queued &&
                    status.SyncStatus != SyncStatusEnum.Cancelled)
                {
                    _publishedItemSyncStateLookup.Remove(status.Id);
                }
                else if (!_publishedItemSyncStateLookup.ContainsKey(status.Id))
                {
                    statusesToQueue.Add(status);
                }
                else
                {
                    var publishedState = _publishedItemSyncStateLookup[status.Id];
                    if (publishedState.SyncStatus != status.SyncStatus)
                    {
                        _publishedItemSyncStateLookup[status.Id] = new PublishedItemSyncState()
                        {
                            SyncStatus = status.SyncStatus,
                            StartDate = DateTime.Now
                        };
                    }

                    if ((DateTime.Now - publishedState.StartDate).TotalHours >=
                        JobQueuedDurationThresholdHours)
                    {
                        _publishedItemSyncStateLookup.Remove(status.Id);
                        statusesToQueue.Add(status);
                    }
                }
            }

            return statusesToQueue;
        }
        

        protected void UpdateLookup(T refreshStatusId, SyncStatusEnum newSyncState)
        {
            _publishedItemSyncStateLookup[refreshStatusId] = new PublishedItemSyncState()
            {
                StartDate = DateTime.Now,
                SyncStatus = newSyncState
            };
        }

        protected abstract IEnumerable<RefreshStatusBase<T>> GetRefreshStatuses();
        protected abstract void PublishCommands(List<RefreshStatusBase<T>> refreshStatuses, ICommandBus commandBus);

        /// <summary>
        /// Default priority is 9 for NotQueued rows, 10 for Queued rows and 0 for all others, so
        /// manual requests outrank first-time rows.
        /// </summary>
        protected virtual int CalculatePriority(RefreshStatusBase<T> refreshStatus)
        {
            var priority = 0;

            switch (refreshStatus.SyncStatus)
            {
                case SyncStatusEnum.NotQueued:
                    priority = 9;
                    break;
                case SyncStatusEnum.Queued:
                    priority = 10;
                    break;
                default:
                    break;
            }

            return priority;
        }

        protected virtual int JobQueuedDurationThresholdHours => 24;

        /// <summary>
        /// Chooses rows by database status alone. A Running row qualifies once its LastRefresh is
        /// more than the threshold in the past, for example 30 hours ago against 24. A null
        /// LastRefresh uses DateTime.MinValue and so always qualifies.
        /// </summary>
        protected virtual bool ShouldRefreshObject(RefreshStatusBase<T> refreshStatus)
        {
            switch (refreshStatus.SyncStatus)
            {
                case SyncStatusEnum.NotQueued:
                    return true;
                case SyncStatusEnum.Running:
                    return (DateTime.UtcNow - (refreshStatus.LastRefresh ?? DateTime.MinValue)).TotalHours > JobQueuedDurationThresholdHours;
                case SyncStatusEnum.Queued:
                    //returning false because we shouldn't do other checks against these, this only checks against things that are queued in DB
                    return false;
                default:
                    return false;
            }
        }
    }
}

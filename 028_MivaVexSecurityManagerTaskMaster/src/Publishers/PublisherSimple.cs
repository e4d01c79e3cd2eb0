/*
 * Carries out the publish step for publishers whose row Ids are integers, and leaves the database
 * status update and the command to each subclass. For every chosen row it stores the new status,
 * publishes, writes telemetry and then records the row in the base lookup.
 */
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster.Models;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    public abstract class PublisherSimple : PublisherBase<int>
    {
        protected PublisherSimple(IApplicationTelemetryService applicationTelemetryService) : base(applicationTelemetryService)
        {
        }

        protected override void PublishCommands(List<RefreshStatusBase<int>> refreshStatuses, ICommandBus commandBus)
        {
            foreach (var refreshStatus in refreshStatuses)
            {
                // Queued rows keep Queued, so a manual request stays marked as one, and every
                // other row is stored as Scheduled.
                var newSyncStatus = refreshStatus.SyncStatus == SyncStatusEnum.Queued
                    ? refreshStatus.SyncStatus
                    : SyncStatusEnum.Scheduled;

                var priority = CalculatePriority(refreshStatus);

                UpdateSyncStatus(refreshStatus, newSyncStatus);
                
                PublishCommand(refreshStatus, commandBus, priority);

                //publishes telemetry event for tracking what is being published and what its sync status is, this is worker side so we don't know if its completed until next event
                writeTelemetry(refreshStatus.Id.ToString(), refreshStatus.SyncStatus.ToString());
                
                // Recorded last, so a row whose publish throws is not tracked, and the exception
                // ends the loop for the rows after it.
                UpdateLookup(refreshStatus.Id, newSyncStatus);
            }
        }

        protected abstract void UpdateSyncStatus(RefreshStatusBase<int> refreshStatus, SyncStatusEnum newSyncStatus);
        protected abstract void PublishCommand(RefreshStatusBase<int> refreshStatus, ICommandBus commandBus, int priority = 0);
    }
}

/*
 * Supplies the unused-content specifics for the PublisherSimple base. It reads refresh records and
 * writes their sync status through DatabaseUtils. It publishes a DetectUnusedContentCommand
 * carrying each record's Id and LastRefresh to the unused-content queue. It holds back refreshes
 * during weekday working hours unless a database setting lifts that limit. The queued-duration
 * threshold is read from a global option on each access.
 */
namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    using MivaVex.SecurityManager.Base.ApplicationTelemetry;
    using MivaVex.SecurityManager.ServiceBus.Abstractions;
    using MivaVex.SecurityManager.TaskMaster.Bus;
    using MivaVex.SecurityManager.TaskMaster.Database;
    using MivaVex.SecurityManager.TaskMaster.Models;
    using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
    using System;
    using System.Collections.Generic;
    using Business.Services.Contracts;
    using Business.Enums;

    public class UnusedContentPublisher : PublisherSimple, IUnusedContentPublisher
    {
        private readonly IGlobalOptionsService _globalOptionsService;

        public UnusedContentPublisher(IApplicationTelemetryService applicationTelemetryService, IGlobalOptionsService globalOptionsService) : base(applicationTelemetryService)
        {
            _globalOptionsService = globalOptionsService;
            _publisherType = "UnusedContent";
        }

        protected override IEnumerable<RefreshStatusBase<int>> GetRefreshStatuses()
        {
            return DatabaseUtils.GetUnusedContentRefreshStatuses();
        }

        protected override void UpdateSyncStatus(RefreshStatusBase<int> refreshStatus, SyncStatusEnum newSyncStatus)
        {
            DatabaseUtils.UpdateUnusedContentRefreshSyncStatus(refreshStatus.Id, newSyncStatus);
        }

        protected override void PublishCommand(RefreshStatusBase<int> refreshStatus, ICommandBus commandBus, int priority = 0)
        {
            // Wait() blocks until the publish task finishes, so this override stays synchronous. A
            // faulted publish surfaces here as an AggregateException.
            commandBus.Publish(new DetectUnusedContentCommand(refreshStatus.Id, refreshStatus.LastRefresh), Parameters.ServiceBusUnusedContentSyncQueueName, priority).Wait();
        }

        protected override bool ShouldRefreshObject(RefreshStatusBase<int> refreshStatus)
        {
            // While the setting is off, Monday to Friday from 07:00 up to but not including 19:00
            // local time returns false. For example, Tuesday 18:59 is blocked, while 19:00 falls
            // through to the base check.
            if (!DatabaseUtils.GetUnusedContentWorkerIgnoreNonWorkingHoursLimitation())
            {
                if (DateTime.Now.DayOfWeek != DayOfWeek.Saturday && DateTime.Now.DayOfWeek != DayOfWeek.Sunday)
                {
                    if (DateTime.Now.Hour >= 7 && DateTime.Now.Hour < 19)
                    {
                        return false;
                    }
                }
            }

            return base.ShouldRefreshObject(refreshStatus);
        }

        protected override int JobQueuedDurationThresholdHours
        {
            // The option is fetched and blocked on synchronously at every access, so a changed
            // option applies without a restart.
            get { return _globalOptionsService.GetOption_Integer(OptionIDEnum.UnusedContentRefreshTreshold).GetAwaiter().GetResult(); }
        }
    }
}

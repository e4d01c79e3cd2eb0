/*
 * Supplies the user-collection specifics for the PublisherSimple base. It reads user refresh
 * records and writes their sync status through DatabaseUtils. It publishes a
 * CollectOffice365UsersCommand carrying each record's Id and LastRefresh to the users sync queue.
 * It does not override ShouldRefreshObject, so it adds no time-of-day check of its own. Its
 * queued-duration threshold comes from the UserRefreshThresholdHours global option.
 */
namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    using MivaVex.SecurityManager.Base.ApplicationTelemetry;
    using MivaVex.SecurityManager.ServiceBus.Abstractions;
    using MivaVex.SecurityManager.TaskMaster.Bus;
    using MivaVex.SecurityManager.TaskMaster.Database;
    using MivaVex.SecurityManager.TaskMaster.Models;
    using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
    using System.Collections.Generic;
    using Business.Services.Contracts;
    using Business.Enums;

    public class UsersRefreshPublisher : PublisherSimple, IUsersRefreshPublisher
    {
        private readonly IGlobalOptionsService _globalOptionsService;

        public UsersRefreshPublisher(IApplicationTelemetryService applicationTelemetryService, IGlobalOptionsService globalOptionsService) : base(applicationTelemetryService)
        {
            _globalOptionsService = globalOptionsService;
            _publisherType = "Users";
        }

        protected override IEnumerable<RefreshStatusBase<int>> GetRefreshStatuses()
        {
            return DatabaseUtils.GetUsersRefreshStatuses();
        }

        protected override void UpdateSyncStatus(RefreshStatusBase<int> refreshStatus, SyncStatusEnum newSyncStatus)
        {
            DatabaseUtils.UpdateUsersRefreshSyncStatus(refreshStatus.Id, newSyncStatus);
        }

        protected override void PublishCommand(RefreshStatusBase<int> refreshStatus, ICommandBus commandBus, int priority = 0)
        {
            // Wait() blocks until the publish task completes. The priority is passed through
            // unchanged from the caller, defaulting to 0.
            commandBus.Publish(new CollectOffice365UsersCommand(refreshStatus.Id, refreshStatus.LastRefresh), Parameters.ServiceBusUsersSyncQueueName, priority).Wait();
        }

        protected override int JobQueuedDurationThresholdHours
        {
            // The option is fetched again at every access by blocking on the async option lookup.
            get { return _globalOptionsService.GetOption_Integer(OptionIDEnum.UserRefreshThresholdHours).GetAwaiter().GetResult(); }
        }
    }
}

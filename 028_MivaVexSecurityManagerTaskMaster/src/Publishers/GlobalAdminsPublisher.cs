/*
 * Publishes Office 365 global admin collection commands for global-admins refresh rows by
 * supplying the row source, the status update and the command to the shared loop in
 * PublisherSimple. Rows are read through GetAllGlobalAdminsRefreshStatuses and marked through
 * UpdateGlobalAdminsRefreshStatus. Each is then sent to the global-admins queue carrying only the
 * row Id and its last refresh time.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster.Bus;
using MivaVex.SecurityManager.TaskMaster.Database;
using MivaVex.SecurityManager.TaskMaster.Models;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    public class GlobalAdminsPublisher : PublisherSimple, IGlobalAdminsPublisher
    {
        private readonly IGlobalOptionsService _globalOptionsService;

        public GlobalAdminsPublisher(IApplicationTelemetryService applicationTelemetryService, IGlobalOptionsService globalOptionsService) : base(applicationTelemetryService)
        {
            _publisherType = "GlobalAdmins";
            _globalOptionsService = globalOptionsService;
        }

        protected override IEnumerable<RefreshStatusBase<int>> GetRefreshStatuses()
        {
            return DatabaseUtils.GetAllGlobalAdminsRefreshStatuses();
        }

        protected override void UpdateSyncStatus(RefreshStatusBase<int> refreshStatus, SyncStatusEnum newSyncStatus)
        {
            DatabaseUtils.UpdateGlobalAdminsRefreshStatus(refreshStatus.Id, newSyncStatus);
        }

        protected override void PublishCommand(RefreshStatusBase<int> refreshStatus, ICommandBus commandBus, int priority = 0)
        {
            // Blocking on the publish task makes any publish failure throw here, before
            // PublisherSimple records the row in its lookup.
            commandBus.Publish(new CollectOffice365GlobalAdminsCommand(refreshStatus.Id, refreshStatus.LastRefresh), Parameters.ServiceBusGlobalAdminsSyncQueueName, priority).Wait();
        }

        protected override int JobQueuedDurationThresholdHours
        {
            get
            {
                // The option is fetched every time the threshold is read, and it replaces the
                // 24-hour default of PublisherBase in both stale-row checks.
                return _globalOptionsService.GetOption_Integer(OptionIDEnum.GlobalAccountRefreshTresholdHours).GetAwaiter().GetResult();
            }
        }
    }
}

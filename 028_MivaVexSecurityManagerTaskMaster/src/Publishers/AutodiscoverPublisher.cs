/*
 * Publishes auto-discovery commands for auto-discover refresh rows by supplying the row source,
 * the status write and the command shape to the shared loop in PublisherSimple and PublisherBase.
 * The base class reads rows through GetRefreshStatuses and picks the ones that are due. For each
 * picked row, UpdateSyncStatus marks the database row before PublishCommand sends its command. The
 * re-queue threshold comes from a global option, not the 24-hour default.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster.Bus;
using MivaVex.SecurityManager.TaskMaster.Database;
using MivaVex.SecurityManager.TaskMaster.Models;
using MivaVex.SecurityManager.TaskMaster.Models.TableTypes;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;

namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    public class AutodiscoverPublisher : PublisherSimple, IAutodiscoverPublisher
    {
        private readonly IGlobalOptionsService _globalOptionsService;

        public AutodiscoverPublisher(IApplicationTelemetryService applicationTelemetryService, IGlobalOptionsService globalOptionsService) : base(applicationTelemetryService)
        {
			_publisherType = "Autodiscover";
			_globalOptionsService = globalOptionsService;
        }

        protected override IEnumerable<RefreshStatusBase<int>> GetRefreshStatuses()
        {
            return DatabaseUtils.GetAutodiscoverRefreshStatuses();
        }

        protected override void UpdateSyncStatus(RefreshStatusBase<int> refreshStatus, SyncStatusEnum newSyncStatus)
        {
            DatabaseUtils.UpdateAutodiscoverSyncStatus(refreshStatus.Id, newSyncStatus);
        }

        protected override void PublishCommand(RefreshStatusBase<int> refreshStatus, ICommandBus commandBus, int priority = 0)
        {
            var autoDiscoverRefreshStatus = refreshStatus as AutoDiscoverRefreshStatus;

            // Wait blocks until the publish task ends. A failed publish therefore throws here and
            // stops the loop for the rows after this one, before the row is added to the lookup.
            commandBus.Publish(new AutoDiscoverCommand(autoDiscoverRefreshStatus.Id, autoDiscoverRefreshStatus.ScanOneDrive, autoDiscoverRefreshStatus.LastRefresh), Parameters.ServiceBusAutoDiscoverySyncQueueName, priority).Wait();
        }

        protected override int JobQueuedDurationThresholdHours
        {
            get
            {
                // The option is read synchronously on every access, so each row checked against
                // the threshold costs one option lookup.
                return _globalOptionsService.GetOption_Integer(OptionIDEnum.AutodiscoverRefreshThresholdHours).GetAwaiter().GetResult();
            }
        }
    }
}

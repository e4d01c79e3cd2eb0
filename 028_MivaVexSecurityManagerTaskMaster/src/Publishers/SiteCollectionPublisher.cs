/*
 * Publishes SharePoint site collection crawl commands and ranks them by site type and status. Rows
 * are read and marked through DatabaseUtils. Each command carries the row's tenant, URL, user
 * name, sync history and crawl depth, and goes to the SharePoint queue with a priority from
 * CalculatePriority. The re-queue threshold comes from a global option.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster.Bus;
using MivaVex.SecurityManager.TaskMaster.Database;
using MivaVex.SecurityManager.TaskMaster.Models;
using MivaVex.SecurityManager.TaskMaster.Models.TableTypes;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Business.Enums;

namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    public class SiteCollectionPublisher : PublisherSimple, ISiteCollectionPublisher
    {
        /// <summary>
        /// Priorities from highest to lowest: manual requests 10, never-crawled sites 9,
        /// never-crawled OneDrive 8, automatic site resyncs 7 and automatic OneDrive resyncs 6.
        /// </summary>
        private static int ManualSyncPriority = 10;
        private static int PendingFirstCrawlSitePriority = 9;
        private static int PendingFirstCrawlOneDrivePriority = 8;
        private static int AutomaticSiteSyncPriority = 7;
        private static int AutomaticOneDriveSyncPriority = 6;

        private readonly IGlobalOptionsService _globalOptionsService;

        public SiteCollectionPublisher(IApplicationTelemetryService applicationTelemetryService, IGlobalOptionsService globalOptionsService) : base(applicationTelemetryService)
        {
            _globalOptionsService = globalOptionsService;
            _publisherType = "SiteCollection";
        }

        protected override IEnumerable<RefreshStatusBase<int>> GetRefreshStatuses()
        {
            return DatabaseUtils.GetSiteCollectionRefreshStatuses();
        }

        protected override void UpdateSyncStatus(RefreshStatusBase<int> refreshStatus, SyncStatusEnum newSyncStatus)
        {
            DatabaseUtils.UpdateSiteCollectionSyncStatus(refreshStatus.Id, newSyncStatus);
        }

        /// <summary>
        /// Replaces the base 9/10/0 scheme so that a OneDrive row ranks one below a site row in the
        /// same state, while manual requests share 10. Rows that are not a
        /// SiteCollectionRefreshStatus, or not OneDrive, use the site priorities. Example: a
        /// OneDrive row in NotQueued gets 8, a site row with a stale Running state gets 7, and a
        /// Queued row of either type gets 10.
        /// </summary>
        protected override int CalculatePriority(RefreshStatusBase<int> refreshStatus)
        {
            // when this item is OneDrive
            if (refreshStatus is SiteCollectionRefreshStatus siteCollectionRefreshStatus && siteCollectionRefreshStatus.SiteType == SiteTypeEnum.OneDrive)
            {
                switch (refreshStatus.SyncStatus)
                {
                    case SyncStatusEnum.NotQueued:   // Since it has never been queued before, it must have never been crawled
                        return PendingFirstCrawlOneDrivePriority;
                    case SyncStatusEnum.Queued:   // Manually queued requests always win
                        return ManualSyncPriority;
                    default:   // Catch all for search defaults to the lowest for OneDrive
                        return AutomaticOneDriveSyncPriority;
                }
            }

            // when this item is a site
            switch (refreshStatus.SyncStatus)
            {
                case SyncStatusEnum.NotQueued:   // Since it has never been queued before, it must have never been crawled
                    return PendingFirstCrawlSitePriority;
                case SyncStatusEnum.Queued:   // Manually queued requests always win
                    return ManualSyncPriority;
                default:   // Catch all for search defaults to the highest non-Onedrive
                    return AutomaticSiteSyncPriority;
            }
        }

        protected override void PublishCommand(RefreshStatusBase<int> refreshStatus, ICommandBus commandBus, int priority = 0)
        {
            var siteCollectionRefreshStatus = refreshStatus as SiteCollectionRefreshStatus;

            // The site fields exist only on SiteCollectionRefreshStatus, the type the row is cast
            // to. Wait blocks, so a failed publish throws here and the row is not added to the
            // lookup.
            commandBus.Publish(new CollectSharePointSiteCommand(siteCollectionRefreshStatus.TenantId, siteCollectionRefreshStatus.TenantGuid, siteCollectionRefreshStatus.IsManualTriggered, siteCollectionRefreshStatus.Id, siteCollectionRefreshStatus.SiteUrl, siteCollectionRefreshStatus.Username, siteCollectionRefreshStatus.SiteType, siteCollectionRefreshStatus.AlwaysPerformFullSync, siteCollectionRefreshStatus.LastRefresh, siteCollectionRefreshStatus.LastFullSyncExecutedOn, siteCollectionRefreshStatus.LastCrawlDurationSeconds, siteCollectionRefreshStatus.LastDetectedChange, siteCollectionRefreshStatus.SharePointObjectId, siteCollectionRefreshStatus.CrawlDepth), Parameters.ServiceBusSharePointSyncQueueName, priority).Wait();
        }

        protected override int JobQueuedDurationThresholdHours
        {
            get
            {
                // Fetched synchronously on every read, replacing the 24-hour default for both
                // stale-row checks.
                return _globalOptionsService.GetOption_Integer(OptionIDEnum.SiteCollectionRefreshThresholdHours).GetAwaiter().GetResult();
            }
        }
    }
}

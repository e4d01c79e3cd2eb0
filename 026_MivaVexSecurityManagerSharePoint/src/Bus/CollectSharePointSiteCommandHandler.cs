/*
 * Runs one site collection request from the bus end to end. A stored procedure first decides
 * whether the site may be refreshed; if not, the handler returns without publishing anything.
 * Otherwise it publishes an in-progress reply. It then either performs a full crawl and database
 * sync or only recalculates admin and external-user data. Finally it publishes an idle reply
 * carrying the timings, object id and site name, or the error message on failure. The
 * OperationLogger gathers metrics and properties throughout and writes one entry in the outer
 * finally, where the last-sync time is also stamped.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.SharePoint.Crawling;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SharePointWorker.Database;
using MivaVex.SecurityManager.SharePointWorker.Model;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Model;
using MivaVex.SecurityManager.WorkerUtils;
using MivaVex.SecurityManager.WorkerUtils.Database;
using MivaVex.SecurityManager.WorkerUtils.Database.Events;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;

namespace MivaVex.SecurityManager.SharePointWorker.Bus
{
    public partial class CollectSharePointSiteCommandHandler : ICommandBusHandler<CollectSharePointSiteCommand>
    {
        private readonly ICommandBus _bus;
        private readonly ITenantRepository _tenantRepository;
        private readonly ISystemPrincipalsService _systemPrincipalsService;
        private readonly IApplicationTelemetryService _applicationTelemetryService;

        public CollectSharePointSiteCommandHandler(
            ICommandBus bus,
            ITenantRepository tenantRepository,
            ISystemPrincipalsService systemPrincipalsService,
            IApplicationTelemetryService applicationTelemetryService)
        {
            _bus = bus;
            _tenantRepository = tenantRepository;
            _systemPrincipalsService = systemPrincipalsService;
            _applicationTelemetryService = applicationTelemetryService;
        }

        public async Task Handle(CollectSharePointSiteCommand command)
        {
            // When the stored procedure returns false the command is dropped, so the application
            // receives no state change for this site.
            if (shouldCollectSite(command.SiteId))
            {
                // Marks the site as in progress before any work, reusing the previous refresh time
                // and crawl duration from the request because no new values exist yet.
                await _bus.Publish(new CollectSharePointSiteReturnCommand(command.SiteId, (int) LoadingStateEnum.InProgress, command.IsManualTriggered, command.LastRefresh, command.LastCrawlDurationSeconds, null, command.SharePointObjectId), QueueNames.ApplicationQueue);

                var opLogger = new OperationLogger(command.TenantId, command.SiteUrl, _applicationTelemetryService);

                var crawlerRepo = new CrawlerRepo(command.SiteId);

                // Both values are passed as delegates, so they are evaluated when the logger
                // invokes them rather than here, which lets InsertDuration reflect the crawl that
                // runs later.
                opLogger.LogMetricValueOnFlush(() => crawlerRepo.InsertDuration, "InsertToCrawlDurationInSeconds");
                opLogger.LogPropertyValueOnFlush(() => command.IsManualTriggered ? "yes" : "no", "IsManualSync");

                // Stays 0 unless a full crawl finishes DoWork. It is then stored by
                // SetLastFullSyncExecutedOn and published as the reply's crawl duration, including
                // in the failure reply.
                double insertDuration = 0;
                SiteAndRootWebIdHelper idHelper = null;
                try
                {
                    // Cleared before branching and again after the full crawl's sync, so each run
                    // starts from an empty crawl repository.
                    crawlerRepo.ClearSiteCrawlRepo();
                    if (command.ShouldFullCrawl())
                    {
                        var worker = new LoadWorker(
                            new SharePointCrawler(),
                            new Model.ClientSiteData(command),
                            crawlerRepo,
                            opLogger,
                            _tenantRepository,
                            _systemPrincipalsService,
                            command.CrawlDepth);

                        // The crawl-started mark is set only on the full-crawl path;
                        // SetSiteCollectionCrawlEnded closes it on success or, with the error
                        // message, in the catch.
                        crawlerRepo.SetSiteCollectionCrawlStarted();

                        opLogger.LogPropertyValueOnFlush(() => "yes", "IsFullCrawl");
                        // The helper is attached to the worker so that crawl callbacks fill it
                        // with site and root web data. It is then handed to ExecuteSync, and its
                        // SiteName goes into the final reply.
                        idHelper = new SiteAndRootWebIdHelper();
                        worker.RegisterAdditionalProcessor(idHelper);
                        insertDuration = opLogger.LogDuration(() => worker.DoWork(),
                            "CrawlDurationInSeconds");

                        try
                        {
                            opLogger.LogDuration(() =>
                            {
                                // An object id already on the command is kept, and the sync's
                                // result is used only when none was supplied. The command's value
                                // is what the final replies publish.
                                int sharePointObjectId = crawlerRepo.ExecuteSync(idHelper);
                                if (!command.SharePointObjectId.HasValue)
                                {
                                    command.SharePointObjectId = sharePointObjectId;
                                }
                            }, "DbSyncDurationInSeconds");
                            opLogger.LogDuration(() =>
                            {
                                // Runs after ExecuteSync on the same site id, and the refresh-only
                                // branch repeats the same four steps; the external-user count is
                                // written back through the crawl repository.
                                RoleBasedSecurityEvents.CalculateAndSetAdminDataForSite(command.SiteId);
                                int externalUsers = RoleBasedSecurityEvents.CalculateExternalUsersOnSite(command.SiteId);
                                crawlerRepo.UpdateNumberOfExternalUsersOnSite(externalUsers);
                                RoleBasedSecurityEvents.RemoveFormerAdministratorsFromInactiveContentReview(command.TenantId, command.SiteId);
                            }, "CalculateRbsAdminDataDurationInSeconds");
                        }
                        finally
                        {
                            try
                            {
                                // Cleanup errors are logged and swallowed, so they neither replace
                                // an exception thrown by the sync nor stop the success path.
                                opLogger.LogDuration(() => crawlerRepo.ClearSiteCrawlRepo(), "InitialDeleteDurationInSeconds");
                            }
                            catch (Exception ex)
                            {
                                LogManager.WriteException(ex, "Failed on SharePoint load cleanup action", false);
                            }
                        }

                        // Reached only if the sync and the admin recalculation succeed; an
                        // exception from them runs the cleanup and then goes to the outer catch.
                        crawlerRepo.SetSiteCollectionCrawlEnded();
                        crawlerRepo.SetLastFullSyncExecutedOn(insertDuration);
                    }
                    else
                    {
                        // Zero metrics under the same names as the full path keep the same metric
                        // and property names in the log entry for both branches.
                        opLogger.LogMetricValueOnFlush(() => 0, "CrawlDurationInSeconds");
                        opLogger.LogMetricValueOnFlush(() => 0, "DbSyncDurationInSeconds");
                        opLogger.LogDuration(() =>
                        {
                            RoleBasedSecurityEvents.CalculateAndSetAdminDataForSite(command.SiteId);
                            int externalUsers = RoleBasedSecurityEvents.CalculateExternalUsersOnSite(command.SiteId);
                            crawlerRepo.UpdateNumberOfExternalUsersOnSite(externalUsers);
                            RoleBasedSecurityEvents.RemoveFormerAdministratorsFromInactiveContentReview(command.TenantId, command.SiteId);
                        }, "CalculateRbsAdminDataDurationInSeconds");
                        opLogger.LogMetricValueOnFlush(() => 0, "InitialDeleteDurationInSeconds");
                        opLogger.LogPropertyValueOnFlush(()=>"no","IsFullCrawl");
                        opLogger.LogMetricValueOnFlush(() => 0, "TotalRequests");
                        opLogger.LogMetricValueOnFlush(() => 0, "TotalRequestTimeInSeconds");
                        opLogger.LogMetricValueOnFlush(() => 0, "RequestsThrottled");
                        opLogger.LogMetricValueOnFlush(() => 0, "ThrottledWaitTimeInSeconds");

                        // Without a crawl, the sync status is set to completed directly and
                        // storage analytics are refreshed.
                        crawlerRepo.SetSiteSyncStatus(SyncStatusEnum.Completed);
                        crawlerRepo.UpdateSiteStorageAnalytics();
                    }
                    // Reached only when a branch completes without throwing. By contrast,
                    // SetLastSyncExecutedOn in the finally is stamped on every attempted run.
                    crawlerRepo.SetLastSuccessfulSyncExecutedOn();

                    // Idle reply with the current UTC time. The site name is null on the
                    // refresh-only path because idHelper is never created there.
                    await _bus.Publish(new CollectSharePointSiteReturnCommand(
                        command.SiteId,
                        (int)LoadingStateEnum.Idle,
                        command.IsManualTriggered,
                        DateTime.UtcNow,
                        insertDuration,
                        null,
                        command.SharePointObjectId,
                        idHelper?.SiteName), QueueNames.ApplicationQueue);
                }
                catch (Exception ex)
                {
                    // Newlines in the message are replaced with spaces only for the Error
                    // property. The raw message is stored as the crawl-ended reason and sent as
                    // StatusReason.
                    LogManager.WriteException(ex, "", false);
                    opLogger.LogPropertyValueOnFlush(() => ex.Message.Replace(Environment.NewLine, " "), "Error");
                    crawlerRepo.SetSiteCollectionCrawlEnded(ex.Message);

                    await _bus.Publish(new CollectSharePointSiteReturnCommand(command.SiteId, (int)LoadingStateEnum.Idle, command.IsManualTriggered, DateTime.UtcNow, insertDuration, ex.Message, command.SharePointObjectId), QueueNames.ApplicationQueue);
                }
                finally
                {
                    // Runs for success and failure alike, then writes the single log entry for
                    // this run.
                    crawlerRepo.SetLastSyncExecutedOn();
                    opLogger.WriteLogEntry();
                }
            }
        }

        /// <summary>
        /// Checks whether the site collection can be refreshed
        /// </summary>
        private bool shouldCollectSite(int siteId)
        {
            // The scalar is cast straight to bool, so the procedure must return a bit in its first
            // column; a false result skips the whole run.
            bool shouldRun = false;
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[CheckIfCanRefreshSiteCollection]", sqlCmdManager =>
            {
                SqlCommand sqlCommand = sqlCmdManager.Create();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.Parameters.Add("@SiteCollectionId", SqlDbType.Int).Value = siteId;
                shouldRun = (bool)sqlCommand.ExecuteScalar();
            });
            return shouldRun;
        }

        public int GetMessagePriority()
        {
            // Every command of this type gets priority 0.
            return 0;
        }
    }
}

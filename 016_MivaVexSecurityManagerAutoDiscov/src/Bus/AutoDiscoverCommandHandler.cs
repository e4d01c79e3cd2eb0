/*
 * Runs one auto-discovery pass for a tenant when an AutoDiscoverCommand arrives, and publishes two
 * AutoDiscoverReturnCommand messages to the application queue: InProgress before fetching and
 * Finished afterward. Site collections and groups must be fetched without error, or the run is
 * marked Failed. OneDrives, private channel sites and tenant storage are best effort, and their
 * errors are only logged. On success it records telemetry, sets the sync status to Completed and
 * stores per-type counts. The timestamps in the Finished message come from the status write when
 * it returns a result, otherwise from the command and the tenant row.
 */
using System;
using System.Threading.Tasks;
using System.Security;
using System.Diagnostics;

using MivaVex.SecurityManager.WorkerUtils.Database.Enum;

using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.WorkerUtils;
using MivaVex.SecurityManager.SPO.Tenants;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.SPO.Graph;
using System.Linq;
using MivaVex.SecurityManager.AutoDiscoverWorker.Bus.Helper;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Model;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.AutoDiscoverWorker.Database;
using MivaVex.SecurityManager.AutoDiscoverWorker.Model;

namespace MivaVex.SecurityManager.AutoDiscoverWorker.Bus
{
    public class AutoDiscoverCommandHandler : ICommandBusHandler<AutoDiscoverCommand>
    {
        private readonly ICommandBus _bus;
        private readonly ITenantRepository _tenantRepository;
        private readonly IApplicationTelemetryService _applicationTelemetryService;
        /// <summary>
        /// Passed to DiscoverObjectsHelper; the handler itself never reads it.
        /// </summary>
        private readonly ITenantPropertiesCache _tenantPropertiesCache;

        public AutoDiscoverCommandHandler(ICommandBus bus,
            ITenantRepository tenantRepository,
            IApplicationTelemetryService applicationTelemetryService,
            ITenantPropertiesCache tenantPropertiesCache)
        {
            _bus = bus;
            _tenantRepository = tenantRepository;
            _applicationTelemetryService = applicationTelemetryService;
            _tenantPropertiesCache = tenantPropertiesCache;
        }

        public async Task Handle(AutoDiscoverCommand command)
        {
            // Starts as the command's value and is replaced in the finally block when the status
            // write returns a newer one.
            var lastRefresh = command.LastRefresh;
            DateTime? lastSuccessfullSync = null;
            SyncStatusResult syncStatusResult = null;
            string failureMessage = null;
            try
            {
                // When the database says not to run, the method returns before publishing
                // anything, so neither InProgress nor Finished is sent.
                if (!SqlHelper.ShouldRunAutodiscover(command.TenantId))
                {
                    return;
                }

                var executionStartTime = DateTime.UtcNow;
                var elapsedTime = Stopwatch.StartNew();

                Guid? tenantId = null;
                // Lookup errors are only logged, and tenantId then stays null; the (Guid) casts
                // below throw InvalidOperationException on null, which the outer catch records as
                // a Failed run.
                try
                {
                    var tenant = _tenantRepository.GetTenantById(command.TenantId);
                    tenantId = tenant?.TenantId;
                    lastSuccessfullSync = tenant?.AutoDiscoverLastSuccessfulSyncExecutedOn;
                }
                catch
                {
                    LogManager.WriteWarning("Failed to get tenant domain name from database");
                }

                // Announces InProgress with the command's last refresh and the last successful
                // sync read from the tenant row, which is null if the lookup failed.
                await _bus.Publish(new AutoDiscoverReturnCommand(command.TenantId, lastRefresh, lastSuccessfullSync, (int)SyncStatusEnum.InProgress), QueueNames.ApplicationQueue);

                // The helper gets an app-only authentication context for the tenant's Guid and the
                // stored group delta link, and it is reused for every fetch below.
                var helper = new DiscoverObjectsHelper(command.TenantId,
                                                       PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext((Guid)tenantId),
                                                       SqlHelper.GetDeltaGroupDeltaLink(command.TenantId),
                                                       _tenantPropertiesCache);

                // These two fetches are not wrapped, so any exception skips all remaining steps
                // and marks the whole run Failed.
                var sitesCollections = await helper.FetchAndSaveSiteCollectionsAsync();
                var groups = await helper.FetchAndSaveGroupsAsync();
                DiscoveredObject<SiteInfo, ConnectedSiteEntry> oneDrives = null;
                // OneDrive errors are logged and leave oneDrives null, which the telemetry and
                // metrics below count as zero.
                if (command.ScanOneDrive)
                {
                    try
                    {
                        oneDrives = await helper.FetchAndSaveOneDrivesAsync();
                    }
                    catch (Exception ex)
                    {
                        LogManager.WriteException(ex);
                    }
                }

                DiscoveredObject<SiteInfo, ConnectedSiteEntry> privateChannelSiteCollections = null;
                // Same best-effort handling as OneDrives: a null result counts as zero private
                // channel sites.
                try
                {
                    privateChannelSiteCollections = await helper.FetchAndSavePrivateChannelSiteCollectionsAsync();
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex);
                }

                // The storage total uses a second authentication context and is written straight
                // to the database; on failure this run does not update it.
                try
                {
                    // Fetch tenant Storage usage
                    var tenantLoader = new TenantPropertiesLoader(PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext((Guid)tenantId));
                    var totalTenantStorageMB = await tenantLoader.GetTotalTenantStorageMB();
                    SqlHelper.UpdateTenantTotalStorage(command.TenantId, totalTenantStorageMB);
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex, "Error while fetching total tenant storage!");
                }

                elapsedTime.Stop();

                // The fetched counts here are raw and include deleted entries; the filtered counts
                // saved to the database are computed separately below.
                _applicationTelemetryService.TrackEvent(ApplicationTelemetryEvent.Create("AutoDiscoveryCompleted")
                    .WithProperty("TenantId", command.TenantId.ToString())
                    .WithProperty("StartTime", executionStartTime)
                    .WithMetric("DurationInSeconds", elapsedTime.Elapsed.TotalSeconds)
                    .WithMetric("FetchedSites", sitesCollections.Fetched.Count())
                    .WithMetric("DeletedSites", sitesCollections.DeletedEntriesCount)
                    .WithMetric("FetchedOneDrives", oneDrives?.Fetched?.Count() ?? 0)
                    .WithMetric("DeletedOneDrives", oneDrives?.DeletedEntriesCount ?? 0)
                    .WithMetric("FetchedGroupsOrTeams", groups.Fetched.Count())
                    .WithMetric("DeletedGroupOrTeams", groups.DeletedEntriesCount));

                // Its result supplies the timestamps for the Finished message; if a later step
                // throws, the catch overwrites this status with Failed.
                syncStatusResult = SqlHelper.SetAutodiscoverSyncStatus(command.TenantId, LastCrawlStatusEnum.Completed, null);

                // Sites leave out deleted and group-connected ones. Groups count only undeleted
                // unified groups, and the split below puts a unified Teams group in both
                // fetchedGroupCount and fetchedTeamsCount but not in fetchedGroupWithSpoCount.
                var fetchedSitesCount = sitesCollections.Fetched.Count(x => !x.TimeDeleted.HasValue && !x.IsGroupConnected);
                var fetchedGroupCount = groups.Fetched.Count(x => !x.DeletedDateTime.HasValue && MSGraphGroupHelpers.IsUnifiedGroup(x));
                var fetchedGroupWithSpoCount = groups.Fetched.Count(x => !x.DeletedDateTime.HasValue && MSGraphGroupHelpers.IsUnifiedGroup(x) && !x.IsTeamsGroup);
                var fetchedTeamsCount = groups.Fetched.Count(x => !x.DeletedDateTime.HasValue && x.IsTeamsGroup);
                // OneDrive and private channel counts use every fetched entry, without the
                // deletion filter applied to sites and groups.
                var onedrivesCount = oneDrives != null ? oneDrives.Fetched.Count() : 0;
                var privateChannelSitesCount = privateChannelSiteCollections != null ? privateChannelSiteCollections.Fetched.Count() : 0;

                SqlHelper.UpdateSitesTenantMetrics(command.TenantId, fetchedSitesCount, fetchedGroupCount, fetchedGroupWithSpoCount, fetchedTeamsCount, onedrivesCount, privateChannelSitesCount);
            }
            catch (Exception exc)
            {
                LogManager.WriteException(exc);
                // The exception message is saved with the Failed status and also sent as the
                // reason in the Finished message; if this write itself throws, the finally block
                // still runs but no Finished message is published.
                syncStatusResult = SqlHelper.SetAutodiscoverSyncStatus(command.TenantId, LastCrawlStatusEnum.Failed, exc.Message);
                failureMessage = exc.Message;
            }
            finally
            {
                // For example, when the status result has LastSync set, the Finished message
                // reports it; if the result or that field is null, the command's LastRefresh is
                // kept.
                lastRefresh = syncStatusResult?.LastSync ?? lastRefresh;
                lastSuccessfullSync = syncStatusResult?.LastSuccessfulSync ?? lastSuccessfullSync;
            }

            await _bus.Publish(new AutoDiscoverReturnCommand(command.TenantId, lastRefresh, lastSuccessfullSync, (int)SyncStatusEnum.Finished, failureMessage), QueueNames.ApplicationQueue);
        }

        /// <summary>
        /// Fixed at zero for this handler; because the method is virtual, a subclass can return a
        /// different value.
        /// </summary>
        public virtual int GetMessagePriority()
        {
            return 0;
        }
    }
}

/*
 * Gathers, for one tenant, the latest activity of each group from three sources in turn: chat
 * channels, the Yammer groups report and the Office 365 groups report. Each source is timed, and
 * counts and error messages are stored in UnusedContentDetectionOperationData. The channel step
 * reads stored channels from the database, may probe and persist the Teams API flag, and writes
 * back channel times that moved forward. The three results are then joined onto the Office 365
 * report rows and saved in one call, so only groups in that report get a row.
 */
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using MivaVex.SecurityManager.SPO.Model.Beta.Reports;
using MivaVex.SecurityManager.UnusedContentWorker.Database;
using MivaVex.SecurityManager.UnusedContentWorker.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.UnusedContentWorker
{
    public class UnusedContentSyncManager
    {
        private readonly int _tenantId;
        private IGroupGraphLoader _groupGraphLoader;

        private readonly IPointAuthenticationContext _pointAuthenticationContext;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Filled by FetchGroupsUnusedContentDataAsync and read by the caller afterwards. StartTime
        /// is taken in the constructor, not when fetching starts.
        /// </summary>
        public readonly UnusedContentDetectionOperationData UnusedContentDetectionOperationData;

        public UnusedContentSyncManager(int tenantId, IHttpClientFactory clientFactory, IGraphServiceClientFactory graphServiceClientFactory, IPointAuthenticationContext pointAuthenticationContext, ISettingsService settingsService)
        {
            _tenantId = tenantId;
            _pointAuthenticationContext = pointAuthenticationContext;
            _settingsService = settingsService;
            // Must come after the authentication context is assigned, because the loader is built
            // from that field.
            this.initializeLoaders(clientFactory, graphServiceClientFactory);

            UnusedContentDetectionOperationData = new UnusedContentDetectionOperationData() { TenantId = tenantId, StartTime = DateTime.UtcNow };
        }

        private void initializeLoaders(IHttpClientFactory clientFactory, IGraphServiceClientFactory graphServiceClientFactory)
        {
            _groupGraphLoader = GraphLoaderFactory.GetGraphLoader<IGroupGraphLoader>(_pointAuthenticationContext, false);
        }

        /// <summary>
        /// Each source is caught on its own so one failing source leaves the others running. The
        /// chat, social network and mailbox parts each catch every exception, so the database
        /// write still runs.
        /// </summary>
        public async Task FetchGroupsUnusedContentDataAsync(int tenantId)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            IDictionary<Guid, DateTime?> teamsActivity = new Dictionary<Guid, DateTime?>();
            try
            {
                //get channels data from DB
                var channelData = SqlHelper.GetChannelsData(_tenantId).ToList();

                // A stored true skips the probe below; only a stored false leads to a call to the
                // loader.
                var isTeamsEndpointEnabled = SqlHelper.GetIsTeamsApiEnabled(_tenantId);
              
                //1. Check if Teams Protected endpoint is enabled
                if (!isTeamsEndpointEnabled)
                {
                    isTeamsEndpointEnabled = await _groupGraphLoader.IsTeamsProtectedApiEnabled(channelData);
                }
                
                //2 Get new Channel's LastActivity if Teams Protected Endpoint is enabled
                if (isTeamsEndpointEnabled)
                {
                    // Persisting true lets later runs skip the probe, and cached settings are
                    // dropped after the tenant row changes.
                    SqlHelper.UpdateTeamsProtectedApiStatus(tenantId, true);
                    
                    _settingsService.ClearCache();

                    var newChannelData = await _groupGraphLoader.GetChannelsWithLastActivity(channelData);

                    //3 Update DB with the new Channel LastActivity
                    var channelDataToUpdate = channelData.Where(x => newChannelData.ContainsKey(x.ChannelSpId)).Where(x => x.ChannelLastActivity == null || newChannelData[x.ChannelSpId] > x.ChannelLastActivity)
                        .Select(x =>
                        {
                            x.ChannelLastActivity = newChannelData[x.ChannelSpId];
                            return x;
                        })
                        .ToList();

                    //4. Update GroupObjects with the LastActivity
                    //If a group has multiple Channels, we will use the most recent Channel LastActivity
                    teamsActivity = channelDataToUpdate
                        .GroupBy(x => x.GroupSpId)
                        .Select(x =>
                            x.OrderByDescending(y => y.ChannelLastActivity)
                                .FirstOrDefault())
                        .ToDictionary(x => x.GroupSpId, x => x.ChannelLastActivity);

                    SqlHelper.UpdateGroupChannelActivity(channelDataToUpdate);
                }
            }
            catch (Exception e)
            {

                LogManager.WriteException(e);

                // Reset because the dictionary may already be filled when the channel write fails,
                // so a failed channel step saves no Teams times.
                teamsActivity = new Dictionary<Guid, DateTime?>();
                
                //this will notify TenantOperationsManager that there is a problem with Teams Activity, but Unused content detection will run anyway
                this.UnusedContentDetectionOperationData.TeamsActivityError = e.Message;
            }

            stopwatch.Stop();
            this.UnusedContentDetectionOperationData.TeamsDurationInSeconds = stopwatch.Elapsed.TotalSeconds;

            // Restart zeroes and restarts the same stopwatch, so each duration covers only its own
            // source.
            stopwatch.Restart();

            var yammerReportData = new Dictionary<string, DateTime?>();
            var totalNumberOfYammerGroups = 0;
            var groupsWithUnusedYammer = 0;

            try
            {
                // Blocks on .Result, so a failure comes wrapped in AggregateException.
                var yammerReport = _groupGraphLoader.GetReportDataAsync<YammerGroupsActivityDetail>(ReportDateRangeEnum.D7).Result.ToList();
                
                foreach (var yammerData in yammerReport)
                {
                    // Office365Connected is nullable, so only an explicit true counts the group. A
                    // group is unused only when all three counts are null, so posted 3 with liked
                    // and read null counts as used.
                    if (yammerData.Office365Connected == true)
                    {
                        totalNumberOfYammerGroups++;
                        
                        if(yammerData.LikedCount == null
                            && yammerData.PostedCount == null
                            && yammerData.ReadCount == null)
                        {
                            groupsWithUnusedYammer++;
                        }
                    }
                        
                    // Every row, connected or not, is stored by display name. A later row with the
                    // same name overwrites an earlier one, and the final join matches groups by
                    // name rather than by id.
                    yammerReportData[yammerData.GroupDisplayName] = yammerData.LastActivityDate;
                }
            }
            catch (Exception e)
            {
                LogManager.WriteException(e);

                yammerReportData = new Dictionary<string, DateTime?>();

                //this will notify TenantOperationsManager that there is a problem with Yammer Activity, but Unused content detection will run anyway
                this.UnusedContentDetectionOperationData.YammerActivityError = e.Message;

            }
               
            stopwatch.Stop();
            this.UnusedContentDetectionOperationData.YammerDurationInSeconds = stopwatch.Elapsed.TotalSeconds;

            stopwatch.Restart();

            var groupsReport = new List<Office365GroupsActivityDetail>();
            try
            {
                groupsReport =
                    (await _groupGraphLoader.GetReportDataAsync<Office365GroupsActivityDetail>(ReportDateRangeEnum.D7)).ToList();

            }
            catch(Exception e)
            {
                LogManager.WriteException(e);

                // With an empty report no group rows are written, and both group counts become
                // zero.
                groupsReport = new List<Office365GroupsActivityDetail>();
                //this will notify TenantOperationsManager that there is a problem with Exchange Activity, Unused content detection will run without any group data
                this.UnusedContentDetectionOperationData.ExchangeActivityError = e.Message;
            }
           
            // Read while the stopwatch is still running, which gives the elapsed time so far.
            this.UnusedContentDetectionOperationData.ExchangeDurationInSeconds = stopwatch.Elapsed.TotalSeconds;

            this.UnusedContentDetectionOperationData.TotalNumberOfGroups = groupsReport.Count;
            this.UnusedContentDetectionOperationData.Last7DaysGroupsWithUnusedMailbox = groupsReport.Count(g => g.ExchangeReceivedEmailCount == null);
            this.UnusedContentDetectionOperationData.TotalNumberOfYammerGroups = totalNumberOfYammerGroups;
            this.UnusedContentDetectionOperationData.Last7DaysGroupsWithUnusedYammer = groupsWithUnusedYammer;

            // ExchangeLastActivity is null when the email count is null; otherwise it is the UTC
            // report refresh time minus seven days, so a refresh on day 10 gives day 3. Yammer and
            // Teams times are looked up by display name and by group id, and are null when absent.
            SqlHelper.UpdateUnusedContentData(
                groupsReport.Select(c => new DetectUnusedContentType
                {
                    GroupIdentifier = c.GroupID,
                    ExchangeLastActivity = c.ExchangeReceivedEmailCount == null ? (DateTime?)null : c.ReportRefreshDate.ToUniversalTime().Subtract(TimeSpan.FromDays(7)),
                    YammerLastActivity = !yammerReportData.ContainsKey(c.GroupDisplayName) ? (DateTime?)null : yammerReportData[c.GroupDisplayName],
                    TeamsLastActivity = !teamsActivity.ContainsKey(c.GroupID) ? (DateTime?)null : teamsActivity[c.GroupID]
                })
            );
        }
    }
}

/*
 * Static helpers that broadcast site sync results and site state changes to every client connected
 * to SiteHub. Worker return commands are turned into SiteSyncLoadingInfo through mapData, either
 * one per message or all together in a batch message. No filtering by tenant or user happens here;
 * every connected client receives each update.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNet.SignalR;
using MivaVex.SecurityManager.Application.SignalR.Hubs;
using MivaVex.SecurityManager.Application.SignalR.Model;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.SyncWorkers;
using MivaVex.SecurityManager.SharePointWorker.Bus;

namespace MivaVex.SecurityManager.Application.SignalR.Notifiers
{
    public class SitesNotifier
    {
        public static void UpdateSiteSyncMetaData(CollectSharePointSiteReturnCommand command)
        {
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<SiteHub>();
            hubContext.Clients.All.syncSiteMetaData(mapData(command));
        }

        public static void UpdateSiteSyncMetaDataBatch(List<CollectSharePointSiteReturnCommand> returnCommands)
        {
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<SiteHub>();

            // Sends one message carrying all mapped commands instead of one message per command; a
            // null list makes Select throw before anything is sent.
            hubContext.Clients.All.syncSiteMetaDataBatch(returnCommands.Select(mapData));
        }

        public static void UpdateSiteStateData(StateUpdateData siteStateData)
        {
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<SiteHub>();

            hubContext.Clients.All.updateSiteState(siteStateData);
        }

        /// <summary>
        /// Maps a command field by field, casting its LoadingState to LoadingStateEnum.
        /// LastCrawlStatus depends only on StatusReason: null gives Success, while any other value,
        /// even an empty string, gives Error.
        /// </summary>
        private static SiteSyncLoadingInfo mapData(CollectSharePointSiteReturnCommand command) =>
            new SiteSyncLoadingInfo
            {
                DatabaseId = command.SiteId,
                LastRefreshTime = command.LastRefreshTime,
                LoadingState = (LoadingStateEnum)command.LoadingState,
                StatusReason = command.StatusReason,
                LastCrawlStatus =
                    command.StatusReason == null ? LastCrawlStatusEnum.Success : LastCrawlStatusEnum.Error,
                SharePointObjectId = command.SharePointObjectId,
                LastCrawlDuration = command.LastCrawlDuration,
                SiteName = command.SiteName
            };
    }
}

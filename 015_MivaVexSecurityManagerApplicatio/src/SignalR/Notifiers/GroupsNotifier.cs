/*
 * Sends the refresh results and state changes of Office 365 groups to every client connected to
 * GroupHub. Return commands are turned into BaseLoadingStateInfo by mapData before sending, either
 * one at a time or as a batch list, while state updates go out as received. Each method gets the
 * hub context from GlobalHost on each call, so it holds no state of its own.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNet.SignalR;
using MivaVex.SecurityManager.Application.SignalR.Hubs;
using MivaVex.SecurityManager.Application.SignalR.Model;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.LoadingStateService;
using MivaVex.SecurityManager.Office365GroupsWorker.Bus;

namespace MivaVex.SecurityManager.Application.SignalR.Notifiers
{
    /// <summary>
    /// Pushes the refresh state of Office 365 groups to the clients of the group hub.
    /// </summary>
    public class GroupsNotifier
    {
        public static void UpdateGroupSyncMetaData(CollectOffice365GroupReturnCommand command)
        {
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<GroupHub>();
            hubContext.Clients.All.syncGroupMetaData(mapData(command));
        }

        public static void UpdateGroupSyncMetaDataBatch(List<CollectOffice365GroupReturnCommand> returnCommands)
        {
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<GroupHub>();

            // One hub call sends the whole list, with each command mapped by mapData in list
            // order.
            hubContext.Clients.All.syncGroupMetaDataBatch(returnCommands.Select(mapData).ToList());
        }

        public static void UpdateGroupStateData(StateUpdateData groupStateData)
        {
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<GroupHub>();

            hubContext.Clients.All.updateGroupState(groupStateData);
        }

        /// <summary>
        /// A null StatusReason counts as a successful crawl, and any other reason, even an empty
        /// string, marks it Error. LoadingState is cast straight to LoadingStateEnum without a
        /// range check.
        /// </summary>
        private static BaseLoadingStateInfo mapData(CollectOffice365GroupReturnCommand command) =>
            new BaseLoadingStateInfo
            {
                DatabaseId = command.GroupId,
                LastRefreshTime = command.LastRefreshTime,
                LoadingState = (LoadingStateEnum)command.LoadingState,
                StatusReason = command.StatusReason,
                LastCrawlStatus =
                    command.StatusReason == null ? LastCrawlStatusEnum.Success : LastCrawlStatusEnum.Error
            };
    }
}

/*
 * Message carrying one group's loading state, refresh time, status reason and optional new display
 * name. The collect-groups handler in this document publishes it to the application queue before
 * and after syncing a batch of groups.
 */
using System;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Office365GroupsWorker.Bus
{
    public class CollectOffice365GroupReturnCommand : ServiceBusCommand
    {
        public int GroupId { get; set; }

        public int LoadingState { get; set; }

        public DateTime? LastRefreshTime { get; set; }

        public string StatusReason { get; set; }

        public string GroupName { get; set; }

        /// <summary>
        /// groupName defaults to null when omitted, as in the "running" message. IsManualTriggered
        /// is not declared here; it is assigned on the inherited ServiceBusCommand.
        /// </summary>
        public CollectOffice365GroupReturnCommand(int groupId, int loadingState, bool isManualTriggered, DateTime? lastRefreshTime, string statusReason, string groupName = default)
        {
            GroupId = groupId;
            LoadingState = loadingState;
            IsManualTriggered = isManualTriggered;
            LastRefreshTime = lastRefreshTime;
            StatusReason = statusReason;
            GroupName = groupName;
        }

        public override string Name => "CollectOffice365GroupReturnCommand";
    }
}

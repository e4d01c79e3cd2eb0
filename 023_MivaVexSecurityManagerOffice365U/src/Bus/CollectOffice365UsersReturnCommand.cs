/*
 * Return message that reports a tenant's user-sync state, timestamps and optional failure reason
 * back to the application queue.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;

namespace MivaVex.SecurityManager.Office365UsersWorker.Bus
{
    public class CollectOffice365UsersReturnCommand : ServiceBusCommand
    {
        public int DatabaseId { get; set; }

        /// <summary>
        /// Holds a SyncStatusEnum value cast to int.
        /// </summary>
        public int? UsersRefreshSyncStatus { get; set; }

        public DateTime? UsersLastRefresh { get; set; }

        public DateTime? UsersLastSuccessfulSyncExecutedOn { get; set; }

        /// <summary>
        /// Null on success; on failure it holds the full exception message.
        /// </summary>
        public string UsersStatusReason { get; set; }

        public CollectOffice365UsersReturnCommand(
            int databaseId,
            int? usersRefreshSyncStatus,
            DateTime? usersLastRefresh,
            DateTime? usersLastSuccessfulSyncExecutedOn,
            string usersStatusReason = null)
        {
            DatabaseId = databaseId;
            UsersLastRefresh = usersLastRefresh;
            UsersLastSuccessfulSyncExecutedOn = usersLastSuccessfulSyncExecutedOn;
            UsersRefreshSyncStatus = usersRefreshSyncStatus;
            UsersStatusReason = usersStatusReason;
        }

        public override string Name => nameof(CollectOffice365UsersReturnCommand);
    }
}

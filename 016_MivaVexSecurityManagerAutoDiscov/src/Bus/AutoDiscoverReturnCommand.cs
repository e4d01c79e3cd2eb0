/*
 * Reply message the handler publishes to report auto-discovery progress for a tenant. It is sent
 * once with InProgress and once with Finished, and carries the sync timestamps and an optional
 * failure reason.
 */
using System;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.AutoDiscoverWorker.Bus
{
    public class AutoDiscoverReturnCommand : ServiceBusCommand
    {
        /// <summary>Id from SecurityDB - DatabaseId from Tenant</summary>
        public int DatabaseId { get; set; }
        public DateTime? AutoDiscoverLastRefresh { get; set; }
        public DateTime? AutoDiscoverLastSuccessfulSyncExecutedOn { get; set; }
        /// <summary>Last Sync Status</summary>
        public int? AutoDiscoverSyncStatus { get; set; }
        public string AutoDiscoverStatusReason { get; set; }

        /// <summary>
        /// The integer tenant id goes into DatabaseId. autoDiscoverStatusReason defaults to null,
        /// which is what in-progress and successful reports send.
        /// </summary>
        public AutoDiscoverReturnCommand(int tenantId, DateTime? autoDiscoverLastRefresh, DateTime? autoDiscoverLastSuccessfulSyncExecutedOn, int? autoDiscoverSyncStatus, string autoDiscoverStatusReason = null)
        {
            DatabaseId = tenantId;
            AutoDiscoverLastRefresh = autoDiscoverLastRefresh;
            AutoDiscoverLastSuccessfulSyncExecutedOn = autoDiscoverLastSuccessfulSyncExecutedOn;
            AutoDiscoverSyncStatus = autoDiscoverSyncStatus;
            AutoDiscoverStatusReason = autoDiscoverStatusReason;
        }

        public override string Name => "AutoDiscoverReturnCommand";
    }
}

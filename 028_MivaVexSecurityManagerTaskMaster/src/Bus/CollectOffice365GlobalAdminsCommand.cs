/*
 * Bus command naming a tenant whose Office 365 global admins are collected, with the last refresh
 * time kept in the inherited LastRefresh.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class CollectOffice365GlobalAdminsCommand : ServiceBusCommand
    {
        /// <summary>
        /// Spelled TenantID here, not TenantId as in the sibling commands, so code reading it must
        /// use this casing.
        /// </summary>
        public int TenantID { get; }
        public CollectOffice365GlobalAdminsCommand(int tenantID, DateTime? lastRefresh)
        {
            TenantID = tenantID;
            LastRefresh = lastRefresh;
        }

        public override string Name
        {
            get
            {
                return nameof(CollectOffice365GlobalAdminsCommand);
            }
        }
    }
}

/*
 * Bus command naming a tenant whose Office 365 users are collected, with its last refresh time
 * stored in the inherited LastRefresh.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class CollectOffice365UsersCommand : ServiceBusCommand
    {
        public int TenantId { get; }

        public CollectOffice365UsersCommand(int tenantId, DateTime? lastRefresh)
        {
            TenantId = tenantId;
            LastRefresh = lastRefresh;
        }

        public override string Name
        {
            get
            {
                return nameof(CollectOffice365UsersCommand);
            }
        }
    }
}

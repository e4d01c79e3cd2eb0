/*
 * Bus command that asks the users worker to sync one tenant by its database id; a null last
 * refresh makes the handler wait one minute before starting.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;

namespace MivaVex.SecurityManager.Office365UsersWorker.Bus
{
    public class CollectOffice365UsersCommand : ServiceBusCommand
    {
        public int TenantId { get; }

        public CollectOffice365UsersCommand(
            int tenantId,
            DateTime? lastRefresh)
        {
            TenantId = tenantId;
            LastRefresh = lastRefresh;
        }

        public override string Name => nameof(CollectOffice365UsersCommand);
    }
}

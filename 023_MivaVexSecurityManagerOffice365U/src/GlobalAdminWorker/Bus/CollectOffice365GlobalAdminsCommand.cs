/*
 * Service bus command that asks for a tenant's global admins to be collected. It carries the
 * tenant ID and the time of the last refresh.
 */
using System;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker.Bus
{
    public class CollectOffice365GlobalAdminsCommand: ServiceBusCommand
    {
        public int TenantID { get; }


        public CollectOffice365GlobalAdminsCommand(int tenantID, DateTime? lastRefresh)
        {
            TenantID = tenantID;
            // LastRefresh is inherited from ServiceBusCommand.
            LastRefresh = lastRefresh;
        }

        /// <summary>
        /// This fixed name is returned for every instance.
        /// </summary>
        public override string Name 
        {
            get { return "CollectOffice365GlobalAdminsCommand"; }
        }
    }
}

/*
 * Bus command asking for a site refresh within a tenant, optionally tied to a connected group, and
 * always marked as manually triggered.
 */
using System;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Application.Bus
{
    public class UpdateSiteToPriorityRefreshCommand: ServiceBusCommand
    {
        public override string Name => "UpdateSiteToPriorityRefreshCommand";
        public int SiteDatabaseId { get; }
        public int TenantDatabaseID { get; }
        public bool RefreshAllSites { get; }
        public Guid? ConnectedGroupId { get; }
        /// <summary>
        /// The constructor takes the tenant id first and the site id second, which is the reverse
        /// of the property order.
        /// </summary>
        public UpdateSiteToPriorityRefreshCommand(int tenantDatabaseId, int siteDatabaseId, Guid? connectedGroupId)
        {
            SiteDatabaseId = siteDatabaseId;
            TenantDatabaseID = tenantDatabaseId;
            // A site id of 0 sets the all-sites flag: passing 0 gives true, while passing 17 gives
            // false.
            RefreshAllSites = siteDatabaseId.Equals(0);
            ConnectedGroupId = connectedGroupId;
            IsManualTriggered = true;
        }
    }
}

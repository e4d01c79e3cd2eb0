/*
 * Bus command naming a tenant, a site and an optional connected group for a priority refresh; a
 * site id of 0 marks the command as covering all sites.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class UpdateSiteToPriorityRefreshCommand : ServiceBusCommand
    {
        public override string Name
        {
            get { return nameof(UpdateSiteToPriorityRefreshCommand); }
        }

        public int SiteDatabaseId { get; }
        /// <summary>
        /// Spelled TenantDatabaseID, unlike the TenantId of the sibling commands.
        /// </summary>
        public int TenantDatabaseID { get; }
        public bool RefreshAllSites { get; }

        public Guid? ConnectedGroupId { get; }

        public UpdateSiteToPriorityRefreshCommand(int tenantDatabaseId, int siteDatabaseId, Guid? connectedGroupId)
        {
            SiteDatabaseId = siteDatabaseId;
            TenantDatabaseID = tenantDatabaseId;
            // Example: (tenant 3, site 0, null) gives RefreshAllSites true; any other site id,
            // negatives included, gives false.
            RefreshAllSites = siteDatabaseId.Equals(0); // when user is scanning the entire tenant
            ConnectedGroupId = connectedGroupId;
        }
    }
}

/*
 * Starts a priority refresh for a tenant's sites, then pushes the new state of the affected groups
 * and sites to dashboard clients through the SignalR notifiers. For each site id it looks up the
 * unified group connected to that site, if any. It then publishes one command carrying the tenant,
 * site and group ids to the task master queue.
 */
using Microsoft.AspNet.SignalR;
using MivaVex.SecurityManager.Application.Bus;
using MivaVex.SecurityManager.Application.SignalR.Model;
using MivaVex.SecurityManager.Application.SignalR.Notifiers;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Application.Utils
{
    public class SiteRefreshService : ISiteRefreshService
    {
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ICommandBus _commandBus;

        public SiteRefreshService(IUnifiedGroupsRepository unifiedGroupsRepository, ICommandBus commandBus)
        {
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _commandBus = commandBus;
        }

        public async Task TriggerSiteRefresh(TriggerSiteRefreshDTO refreshInfo)
        {
            await triggerManualSyncOnSites(refreshInfo.TenantId, refreshInfo.SiteIds);

            // Notification runs only after every command has been published. If publishing throws,
            // no state update is pushed.
            NotifySiteStateChanged(refreshInfo);
        }
        
        public void NotifySiteStateChanged(TriggerSiteRefreshDTO refreshInfo)
        {
            //Update states on the dashboard as well
            GroupsNotifier.UpdateGroupStateData(new StateUpdateData()
            {
                DatabaseIds = refreshInfo.GroupIds,
                State = refreshInfo.NewState
            });
            SitesNotifier.UpdateSiteStateData(new StateUpdateData
            {
                DatabaseIds = refreshInfo.SiteIds,
                State = refreshInfo.NewState
            });
        }

        private async Task triggerManualSyncOnSites(int tenantDatabaseId, System.Collections.Generic.List<int> connectedSiteIds)
        {
            // With no site ids, the repository is not queried and nothing is published, though the
            // caller still sends the notifications.
            if (!connectedSiteIds.Any())
            {
                return;
            }

            // Uses one repository call for all ids, then matches each site in memory. A site with
            // no connected group publishes a command with a null group id, and if several groups
            // match a site the first is used.
            var groupObjects = (await _unifiedGroupsRepository.GetUnifiedGroupByConnectedSiteIdAsync(connectedSiteIds)).ToList();

            foreach (int siteId in connectedSiteIds)
            {
                var group = groupObjects.FirstOrDefault(x => x.ConnectedSiteCollectionID == siteId);

                // low priority messages
                await _commandBus.Publish(new UpdateSiteToPriorityRefreshCommand(tenantDatabaseId, siteId, group?.GroupObjectID),
                    ServiceBusParameters.ServiceBusTaskMasterSyncQueueName,
                    10);
            }
        }
    }
}

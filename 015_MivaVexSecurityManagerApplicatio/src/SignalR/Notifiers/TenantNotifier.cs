/*
 * Turns auto-discover and Office 365 user-sync return commands into payloads broadcast to all
 * TenantHub clients. Each method first awaits the tenant lookup by the command's DatabaseId,
 * because the tenant's FirstInstallationDate is needed to compute the sync worker status. The
 * crawl status is derived from whether a status reason is present. The command's other values are
 * copied across unchanged. The only state it holds is the injected tenant service.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR;
using MivaVex.SecurityManager.Application.SignalR.Hubs;
using MivaVex.SecurityManager.Application.SignalR.Model;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.SyncWorkers;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.AutoDiscoverWorker.Bus;
using MivaVex.SecurityManager.Office365UsersWorker.Bus;

namespace MivaVex.SecurityManager.Application.SignalR.Notifiers
{
    public class TenantNotifier : ITenantNotifier
    {
        private readonly ITenantService _tenantService;

        public TenantNotifier(ITenantService tenantService)
        {
            _tenantService = tenantService;
        }

        public async Task NotifyAutoDiscoverSyncMetaData(AutoDiscoverReturnCommand command)
        {
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<TenantHub>();

            // The tenant must exist: its FirstInstallationDate is read below, so a null result
            // throws before the broadcast.
            var tenant = await _tenantService.GetTenantByDatabaseId(command.DatabaseId);

            // The broadcast goes to all clients, not just that tenant's. AutoDiscoverStatusReason
            // null means Success; any non-null reason, for example "timeout", means Error. Worker
            // status combines the installation date with the last successful sync time.
            hubContext.Clients.All.syncAutoDiscoverMetaData(new AutoDiscoverData
            {
                DatabaseId = command.DatabaseId,
                AutoDiscoverLastRefresh = command.AutoDiscoverLastRefresh,
                AutoDiscoverLastSuccessfulSyncExecutedOn = command.AutoDiscoverLastSuccessfulSyncExecutedOn,
                AutoDiscoverSyncStatus =  command.AutoDiscoverSyncStatus,
                AutoDiscoverStatusReason = command.AutoDiscoverStatusReason,
                AutoDiscoverLastCrawlStatus = command.AutoDiscoverStatusReason == null ? LastCrawlStatusEnum.Success : LastCrawlStatusEnum.Error,
                AutoDiscoverSyncWorkerStatus = SyncWorkerDiagnostics.CalculateSyncWorkerStatus(tenant.FirstInstallationDate, command.AutoDiscoverLastSuccessfulSyncExecutedOn)
            });
        }

        public async Task NotifyUsersSyncMetaData(CollectOffice365UsersReturnCommand command)
        {
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<TenantHub>();

            // Same sequence as the auto-discover method: the tenant lookup must finish before the
            // payload can be built.
            var tenant = await _tenantService.GetTenantByDatabaseId(command.DatabaseId);

            // UsersLastCrawlStatus follows the same rule: a null UsersStatusReason gives Success,
            // and any non-null reason gives Error.
            hubContext.Clients.All.syncUserMetaData(new UsersData
            {
                DatabaseId = command.DatabaseId,
                UsersRefreshSyncStatus = command.UsersRefreshSyncStatus,
                UsersLastRefresh = command.UsersLastRefresh,
                UsersLastSuccessfulSyncExecutedOn = command.UsersLastSuccessfulSyncExecutedOn,
                UsersStatusReason = command.UsersStatusReason,
                UsersLastCrawlStatus = command.UsersStatusReason == null ? LastCrawlStatusEnum.Success : LastCrawlStatusEnum.Error,
                UserSyncWorkerStatus = SyncWorkerDiagnostics.CalculateSyncWorkerStatus(tenant.FirstInstallationDate, command.UsersLastSuccessfulSyncExecutedOn)
            });
        }
    }
}

using Microsoft.AspNet.SignalR;
using MivaVex.SecurityManager.Application.SignalR.Hubs;
using MivaVex.SecurityManager.Base.DTO.Tenant;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Application.SignalR.Notifiers
{
    /// <summary>
    /// Pushes the progress of a tenant connection to the clients of the tenant hub.
    /// </summary>
    public class ConnectTenantProgressNotifier : IConnectTenantProgressNotifier
    {
        public void NotifyConnectTenantProgress(ConnectingTenantProgressDTO progress)
        {
            var hubContext = GlobalHost.ConnectionManager.GetHubContext<TenantHub>();

            hubContext.Clients.All.connectTenantProgress(progress);
        }
    }
}

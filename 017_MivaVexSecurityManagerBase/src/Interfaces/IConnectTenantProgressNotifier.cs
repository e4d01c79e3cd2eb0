/*
 * Receives ConnectingTenantProgressDTO updates while a tenant connection runs.
 */
using MivaVex.SecurityManager.Base.DTO.Tenant;

namespace MivaVex.SecurityManager.Base.Interfaces
{
    public interface IConnectTenantProgressNotifier
    {
        void NotifyConnectTenantProgress(ConnectingTenantProgressDTO progress);
    }
}

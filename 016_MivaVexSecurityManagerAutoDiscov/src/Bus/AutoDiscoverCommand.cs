/*
 * Bus message asking the worker to run auto-discovery for one tenant, carrying its integer tenant
 * id, whether to include OneDrive sites, and the last refresh time.
 */
using System;

using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.AutoDiscoverWorker.Bus
{
    public class AutoDiscoverCommand : ServiceBusCommand
    {
        public int TenantId { get; }
        public bool ScanOneDrive { get; }

        public AutoDiscoverCommand(int tenantId, bool scanOneDrive, DateTime? lastRefresh)
        {
            TenantId = tenantId;
            LastRefresh = lastRefresh;
            ScanOneDrive = scanOneDrive;
        }

        public override string Name => "AutoDiscoverCommand";
    }
}

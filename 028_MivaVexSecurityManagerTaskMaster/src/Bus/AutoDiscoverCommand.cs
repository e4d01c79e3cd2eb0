/*
 * Carries a tenant id, a OneDrive scan flag and a last refresh time as a bus command, and reports
 * the class name as its Name.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class AutoDiscoverCommand : ServiceBusCommand
    {       
        public int TenantId { get; }

        public bool ScanOneDrive { get; }

        public AutoDiscoverCommand(int tenantId, bool scanOneDrive, DateTime? lastRefresh)
        {
            TenantId = tenantId;
            // LastRefresh is inherited from ServiceBusCommand and is stored as passed, null
            // included.
            LastRefresh = lastRefresh;
            ScanOneDrive = scanOneDrive;
            
        }

        public override string Name
        {
            get { return nameof(AutoDiscoverCommand); }
        }
    }
}

/*
 * Bus command carrying a tenant id and a flag for whether OneDrive is scanned; both are fixed in
 * the constructor and it reports a constant name.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Application.Bus
{
    public class AutoDiscoverPriorityCommand: ServiceBusCommand
    {
        public int TenantId { get; }
        public bool ScanOneDrive { get; }
        
        public AutoDiscoverPriorityCommand(int tenantId, bool scanOneDrive)
        {
            TenantId = tenantId;
            ScanOneDrive = scanOneDrive;

        }
        public override string Name =>"AutoDiscoverPriorityCommand";

    }
}

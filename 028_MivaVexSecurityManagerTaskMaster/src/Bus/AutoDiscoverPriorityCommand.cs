/*
 * Bus command that asks for a priority autodiscover refresh of one tenant;
 * AutoDiscoverPriorityCommandHandler reads its TenantId.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class AutoDiscoverPriorityCommand : ServiceBusCommand
    {
        public int TenantId { get; }

        public bool ScanOneDrive { get; }

        public AutoDiscoverPriorityCommand(int tenantId, bool scanOneDrive)
        {
            TenantId = tenantId;
            ScanOneDrive = scanOneDrive;
        }

        public override string Name
        {
            // nameof keeps Name in step with the class name if the class is renamed.
            get { return nameof(AutoDiscoverPriorityCommand); }
        }
    }
}

/*
 * Names the bus command sent back to the application queue to signal that unused-content detection
 * finished for a tenant.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;



namespace MivaVex.SecurityManager.UnusedContentWorker.Bus
{
    public class DetectUnusedContentReturnCommand : ServiceBusCommand
    {
        public int TenantId { get; }

        public DetectUnusedContentReturnCommand(int tenantID)
        {
            TenantId = tenantID;
        }

        public override string Name => "DetectUnusedContentReturnCommand";
    }
}

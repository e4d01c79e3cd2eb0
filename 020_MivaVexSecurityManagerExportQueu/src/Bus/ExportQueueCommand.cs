/*
 * Message that carries a tenant id, report key, report name and notifier id onto the service bus.
 * The constructor sets all four, and Name returns a fixed command name string.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.ExportQueueWorker.Bus
{
    public class ExportQueueCommand : ServiceBusCommand
    {
        public int TenantId { get; set; }

        public string ReportKey { get; set; }

        public string ReportName { get; set; }

        public int NotifierId { get; set; }

        public ExportQueueCommand(int tenantId, string reportKey, string reportName, int notifierId)
        {
            TenantId = tenantId;
            ReportKey = reportKey;
            ReportName = reportName;
            NotifierId = notifierId;
        }

        public override string Name => "ExportQueueCommand";
    }
}

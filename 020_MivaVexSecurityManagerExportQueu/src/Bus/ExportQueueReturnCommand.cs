/*
 * Message published back to the application queue after a successful export. It holds the tenant,
 * the requesting user's nullable id, the export format, the report name and the escaped report
 * key. Name returns a fixed command name string.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using System;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.ExportQueueWorker.Bus
{
    public class ExportQueueReturnCommand : ServiceBusCommand
    {
        public ExportFormatTypeEnum ExportType { get; set; }

        public string ReportName { get; set; }

        public int TenantId { get; set; }

        public Guid? RequestedById { get; set; }

        public string ReportKey { get; set; }

        public ExportQueueReturnCommand(int tenantId, Guid? requestedBy, ExportFormatTypeEnum type, string reportName, string reportKey)
        {
            this.RequestedById = requestedBy;
            this.TenantId = tenantId;
            this.ExportType = type;
            this.ReportName = reportName;
            this.ReportKey = reportKey;
        }

        public override string Name => "ExportQueueReturnCommand";
    }
}

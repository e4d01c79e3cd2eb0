/*
 * Describes one exported report for an email: its name and key, its export state and format, and
 * the subscription user.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using System.ComponentModel.DataAnnotations;

namespace MivaVex.SecurityManager.Base.DTO.Email
{
    public class ExportedReportSetDTO
    {
        public string ReportName { get; set; }
        public string ReportKey { get; set; }
        public ReportStateEnum ExportStatus { get; set; }
        public ExportFormatTypeEnum ExportFormat { get; set; }
        public string SubscriptionUser { get; set; }
    }
}

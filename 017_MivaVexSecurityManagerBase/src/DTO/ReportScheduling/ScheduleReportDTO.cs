using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.ReportScheduling
{
    /// <summary>
    /// A request to schedule one report: the report with its filters and export format, the
    /// schedule, and where the result goes (email receivers, a SharePoint library or both). A set
    /// ID schedules the report into an existing subscription.
    /// </summary>
    [TypeScript]
    public class ScheduleReportDTO : SubscriptionInfoDTO
    {
        public ReportTypeEnum ReportType { get; set; }
        public string ReportUrl { get; set; }
        public string FilterHash { get; set; }
        public string AttachmentName { get; set; }
        public ExportFormatTypeEnum ExportFormatType { get; set; }
    }
}

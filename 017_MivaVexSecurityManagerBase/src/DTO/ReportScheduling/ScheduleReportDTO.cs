using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DTO.Principal;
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
    public class ScheduleReportDTO
    {
        [TypeScriptIsNullable]
        public int? ID { get; set; }
        public int TenantID { get; set; }
        public string Name { get; set; }

        public ReportTypeEnum ReportType { get; set; }
        public string ReportUrl { get; set; }
        public string FilterHash { get; set; }
        public string AttachmentName { get; set; }
        public ExportFormatTypeEnum ExportFormatType { get; set; }

        public ReportSetScheduleTypeEnum ScheduleType { get; set; }
        [TypeScriptIsNullable]
        public int? RecurringDay { get; set; }

        public bool SendToEmail { get; set; }
        [TypeScriptIsNullable]
        public IEnumerable<PeoplePickerPrincipalDTO> EmailReceiversList { get; set; }
        [TypeScriptIsNullable]
        public string EmailCustomMessage { get; set; }

        public bool SendToSharePoint { get; set; }
        [TypeScriptIsNullable]
        public string SharePointUploadUrl { get; set; }
    }
}

/*
 * Record of a finished export: its format, exported name, tenant id and a ReportKey string.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class ExportedReportDTO
    {
        public ExportFormatTypeEnum ExportType { get; set; }
        public string ExportedReportName { get; set; }
        public int TenantId { get; set; }
        public string ReportKey { get; set; }
    }
}

/*
 * Export request: the report name plus the ExportFormatTypeEnum format to produce.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class ExportOptionsDTO
    {
        public string ReportName { get; set; }
        public ExportFormatTypeEnum ExportType { get; set; }
    }
}

/*
 * Names a report and the export format for it, as a payload exposed to generated TypeScript.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.ExportActions
{
    [TypeScript]
    public class ExportJobDTO
    {
        public ExportFormatTypeEnum Type { get; set; }
        public string ReportName { get; set; }
    }
}

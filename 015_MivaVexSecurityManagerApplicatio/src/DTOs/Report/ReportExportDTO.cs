/*
 * Extends the report request payload with the export options to apply.
 */
using MivaVex.SecurityManager.Base.DTO;

namespace MivaVex.SecurityManager.Application.DTOs.Report
{
    public class ReportExportDTO : ReportRequestDTO
    {
        public ExportOptionsDTO ExportOptions { get; set; }
    }
}

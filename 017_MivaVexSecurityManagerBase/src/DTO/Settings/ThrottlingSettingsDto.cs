/*
 * Pairs current throttling limits with default limits and a flag for using predefined limits.
 * ThrottlingSettingsDto holds six integer caps covering rows, audit rows, rows exported to Excel
 * and to PDF, and sites and users per report.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class MasterThrottlingSettingsDto
    {
        public bool UsePredefinedLimits { get; set; }
        /// <summary>
        /// Values and DefaultValues have the same type but are separate properties, so each can
        /// reference its own set of limits.
        /// </summary>
        public ThrottlingSettingsDto Values { get; set; }
        public ThrottlingSettingsDto DefaultValues { get; set; }
    }

    [TypeScript]
    public class ThrottlingSettingsDto
    {
        public int RowsThreshold { get; set; }
        public int AuditRowsThreshold { get; set; }
        public int ExcelExportedRowsThreshold { get; set; }
        public int PdfExportedRowsThreshold { get; set; }
        public int MaximumSitesPerReport { get; set; }
        public int MaximumUsersPerReport { get; set; }
    }
}

/*
 * Export format bits: XLSX is 1 and PDF is 2, and every alias below shares one of those bits.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    [TypeScript]
    [Flags]
    public enum ExportFormatTypeEnum
    {
        [Description("XLSX")]
        XLSX = 0x1,
        [Description("PDF")]
        PDF = 0x2,
        /// <summary>
        /// 1 | 2 = 3, so HasFlag(XLSX) and HasFlag(PDF) both hold; no member is 0, so the default
        /// value has no name.
        /// </summary>
        All = XLSX | PDF,

        // Names other parts use for the members above: each stands for the same value.
        [Description("XLSX")] Csv = XLSX,
        [Description("XLSX")] Excel = XLSX,
        [Description("XLSX")] Xml = XLSX,
        [Description("PDF")] Pdf = PDF,
        [Description("PDF")] Html = PDF,
        [Description("PDF")] PrintableReports = PDF,
        [Description("PDF")] TextContent = PDF,
        [Description("PDF")] Detailed = PDF,
        /// <summary>
        /// Also 3, the same value as All.
        /// </summary>
        WordAndExcel = All
    }
}

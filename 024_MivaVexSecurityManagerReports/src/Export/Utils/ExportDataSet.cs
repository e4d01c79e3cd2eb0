/*
 * Carries everything one exporter needs for a single report: its rows, columns, state, control
 * type, header and tenant. Data is typed as object because its shape depends on the report type,
 * and each exporter interprets it for its own type.
 */
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Reports.Export.Utils
{
    public class ExportDataSet
    {
        public ReportTypeEnum ReportType { get; set; }
        /// <summary>
        /// Holds the generated report data as returned by the report, unconverted.
        /// </summary>
        public object Data { get; set; }
        public List<ColumnDefinition> Columns { get; set; }
        public ReportStateEnum ReportState { get; set; }
        public ReportControlTypeEnum ReportControlType { get; set; }
        public ExportHeaderData HeaderData { get; set; }
        public int TenantId { get; set; }

        public ExportDataSet(ReportTypeEnum reportType, object data, List<ColumnDefinition> columns, ReportStateEnum reportState, ReportControlTypeEnum reportControlType, ExportHeaderData headerData, int tenantId)
        {
            ReportType = reportType;
            Data = data;
            Columns = columns;
            ReportState = reportState;
            ReportControlType = reportControlType;
            HeaderData = headerData;
            TenantId = tenantId;
        }
    }
}

/*
 * Holds the text shown above an export, together with the filters the report was generated with,
 * including the export-mode flag.
 */
using MivaVex.SecurityManager.Base.Interfaces.Reports;

namespace MivaVex.SecurityManager.Reports.Export.Utils
{
    public class ExportHeaderData
    {
        public string ReportName { get; set; }
        public string ReportDescription { get; set; }
        public IFilters Filters { get; set; }

        public ExportHeaderData(string reportName, string reportDescription, IFilters filters)
        {
            ReportName = reportName;
            ReportDescription = reportDescription;
            Filters = filters;
        }
    }
}

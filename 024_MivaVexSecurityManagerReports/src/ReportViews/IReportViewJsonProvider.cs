/*
 * Contract that builds a view definition for a given report type, shaped by the filters currently
 * applied.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Reports;

namespace MivaVex.SecurityManager.Reports.ReportViews
{
    public interface IReportViewJsonProvider
    {
        ReportViewDefinition GetReportViewDefinition(ReportTypeEnum reportType, IFilters filters);
    }
}

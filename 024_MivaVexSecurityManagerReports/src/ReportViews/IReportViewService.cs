/*
 * Contract for applying a saved report view: filtering and sorting report rows, and adjusting
 * column definitions to match the view chosen by the filters.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Reports.ReportViews
{
    public interface IReportViewService
    {
        IEnumerable<T> FilterAndSortData<T>(IEnumerable<T> data, IFilters filters, ReportTypeEnum reportType);

        List<ColumnDefinition> GetViewColumnDefinitions(List<ColumnDefinition> originalColumnDefinitions, IFilters filters, ReportTypeEnum reportType);
    }
}

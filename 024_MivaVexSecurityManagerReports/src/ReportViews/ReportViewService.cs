/*
 * Applies the saved report view chosen by the filters to report rows and to column definitions.
 * Both methods ask the provider for a definition, and a null result returns the input unchanged.
 * Row filtering turns each rule into a Dynamic LINQ text fragment, joins the fragments in order
 * into one Where expression, and then applies an OrderBy from the sort rule. The result is a
 * deferred query over the input sequence. Column handling edits the matching definitions in place
 * and returns the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Reports;

namespace MivaVex.SecurityManager.Reports.ReportViews
{
    public class ReportViewService : IReportViewService
    {
        private readonly IReportViewJsonProvider _reportViewJsonProvider;
        /// <summary>
        /// Rules with these operators compare through GetIntOrDefault, so null or non-numeric
        /// values count as -1.
        /// </summary>
        private readonly HashSet<string> _numberCompareOperators = new HashSet<string>() { ">", "<" };
        private readonly string _dateInRangeOperator = "dateinrange";
        private readonly string _dateBeforeOperator = "datebefore";
        private readonly string _isNullOperator = "isnull";

        public ReportViewService(IReportViewJsonProvider reportViewJsonProvider)
        {
            _reportViewJsonProvider = reportViewJsonProvider;
        }

        public IEnumerable<T> FilterAndSortData<T>(IEnumerable<T> data, IFilters filters, ReportTypeEnum reportType)
        {
            var reportViewDefinition = _reportViewJsonProvider.GetReportViewDefinition(reportType, filters);

            if (reportViewDefinition == null)
            {
                return data;
            }

            // AsQueryable allows string-based Where and OrderBy. Evaluation is deferred until the
            // caller enumerates the result.
            var filteredData = data.AsQueryable();

            if (reportViewDefinition.FilterRules?.Count > 0)
            {
                List<string> singleConditions = new List<string>();

                foreach (var filter in reportViewDefinition.FilterRules)
                {
                    if (_numberCompareOperators.Contains(filter.Operator))
                    {
                        // For example, Field "count", Operator ">", Value 5 and Condition "and"
                        // give "DynamicLinqExtensions.GetIntOrDefault(Count) > 5 and". The Value
                        // is inserted as its plain text, without quotes.
                        singleConditions.Add($"{nameof(DynamicLinqExtensions)}.{nameof(DynamicLinqExtensions.GetIntOrDefault)}({filter.Field.FirstCharToUpper()}) {filter.Operator} {filter.Value} {filter.Condition ?? ""}");
                        continue;
                    }

                    if (filter.Operator == _dateInRangeOperator)
                    {
                        singleConditions.Add($"{nameof(DynamicLinqExtensions)}.{nameof(DynamicLinqExtensions.DateInRange)}({filter.Field.FirstCharToUpper()}, {filter.Value}) {filter.Condition ?? ""}");
                        continue;
                    }

                    if (filter.Operator == _dateBeforeOperator)
                    {
                        singleConditions.Add($"{nameof(DynamicLinqExtensions)}.{nameof(DynamicLinqExtensions.DateBefore)}({filter.Field.FirstCharToUpper()}, {filter.Value}) {filter.Condition ?? ""}");
                        continue;
                    }


                    if (filter.Operator == _isNullOperator)
                    {
                        // Value is compared with IsObjectNull's result, so it is expected to read
                        // as true or false.
                        singleConditions.Add($"{nameof(DynamicLinqExtensions)}.{nameof(DynamicLinqExtensions.IsObjectNull)}({filter.Field.FirstCharToUpper()}) == {filter.Value} {filter.Condition ?? ""}");
                        continue;
                    }

                    // Any other operator is written verbatim between the property name and the
                    // value.
                    singleConditions.Add($"{filter.Field.FirstCharToUpper()} {filter.Operator} {filter.Value} {filter.Condition ?? ""}");
                }

                // Fragments are joined with single spaces, so each rule's Condition must supply
                // the connector between rules. The last rule's Condition is appended too.
                var linqCondition = string.Join(" ", singleConditions);

                filteredData = filteredData.Where(linqCondition);
            }

            if (reportViewDefinition.SortRule != null)
            {
                // Any SortOrder other than exactly "desc" sorts ascending.
                var desc = reportViewDefinition.SortRule.SortOrder == "desc" ? "desc" : ""; // SortOrder valid values are 'asc' and 'desc'. Asc is default
                filteredData = filteredData.OrderBy(reportViewDefinition.SortRule.Field.FirstCharToUpper() + " " + desc);
            }

            return filteredData;
        }

        public List<ColumnDefinition> GetViewColumnDefinitions(List<ColumnDefinition> originalColumnDefinitions, IFilters filters, ReportTypeEnum reportType)
        {
            var reportViewDefinition = _reportViewJsonProvider.GetReportViewDefinition(reportType, filters);

            if (reportViewDefinition == null || !(reportViewDefinition.ColumnVisibility?.Count > 0))
            {
                return originalColumnDefinitions;
            }

            foreach (var columnVisibility in reportViewDefinition.ColumnVisibility)
            {
                // Columns are matched by DisplayValue. Fields with no matching column are skipped.
                var colummDefinition = originalColumnDefinitions.FirstOrDefault(col => col.DisplayValue == columnVisibility.Field);

                if (colummDefinition != null)
                {
                    colummDefinition.IsVisibleByDefault = columnVisibility.IsVisible;
                    // A view can turn IsPrintable on but never turns it off.
                    colummDefinition.IsPrintable = colummDefinition.IsPrintable || columnVisibility.IsVisible;
                    // Visible columns export to both Xml and Pdf, while hidden ones export to Xml
                    // only.
                    colummDefinition.PrintableFormatType = columnVisibility.IsVisible ? ExportFormatTypeEnum.Xml | ExportFormatTypeEnum.Pdf : ExportFormatTypeEnum.Xml;
                }
            }

            return originalColumnDefinitions;
        }
    }
}

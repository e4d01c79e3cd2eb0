/*
 * Data shapes for saved report views read from a JSON file, plus a provider that picks one view.
 * Each definition targets one report type and one advanced filtering type. It holds filter rules,
 * one sort rule and column visibility settings. The provider takes the export view value from the
 * filters and returns the first definition that matches both that value and the report type, or
 * null when there is no view.
 */
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Reports.ReportViews
{
    public class ReportViewDefinition
    {
        public ReportTypeEnum ReportType { get; set; }
        public AdvancedFilteringTypeEnum AdvancedFilteringType { get; set; }
        public List<FilterRule> FilterRules { get; set; }
        public SortRule SortRule { get; set; }
        public List<ColumnVisibility> ColumnVisibility { get; set; }
    }

    public class FilterRule
    {
        public string Field { get; set; }
        public object Value { get; set; }
        public string Operator { get; set; }
        /// <summary>
        /// Condition text is appended after this rule's expression in the joined Dynamic LINQ
        /// string, so it is what links this rule to the next one.
        /// </summary>
        public string Condition { get; set; }
    }
    public class SortRule
    {
        public string Field { get; set; }
        public string SortOrder { get; set; }
    }

    public class ColumnVisibility
    {
        public string Field { get; set; }
        public bool IsVisible { get; set; }
    }

    public class ReportViewJsonProvider : IReportViewJsonProvider
    {
        public ReportViewDefinition GetReportViewDefinition(ReportTypeEnum reportType, IFilters filters)
        {
            // Only the first value of the export view filter is considered.
            var viewFilter = filters.GetFilterValue<AdvancedFilteringTypeEnum>(Business.Filters.BuiltinFilters.ExportReportView).FirstOrDefault();

            // None means no view was chosen. Callers get null and leave their data and columns
            // unchanged.
            if (viewFilter == AdvancedFilteringTypeEnum.None)
            {
                return null;
            }

            // The file is read and parsed again on every call. The first definition matching both
            // keys wins, and null is returned when none matches.
            var result = deserializeReportViewDefinitions()
                .FirstOrDefault(view => view.AdvancedFilteringType == viewFilter && view.ReportType == reportType);

            return result;
        }

        private List<ReportViewDefinition> deserializeReportViewDefinitions()
        {
            // The JSON file is expected under a ReportViews folder in the host's bin folder.
            string jsonContent = System.IO.File.ReadAllText(System.IO.Path.Combine(
                Business.AppProperties.HostBinFolder, "ReportViews", "reportViews.json"));

            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<ReportViewDefinition>>(jsonContent, Business.AppProperties.DefaultJsonFormater);
        }
    }
}

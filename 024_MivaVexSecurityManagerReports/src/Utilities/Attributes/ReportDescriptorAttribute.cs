using System;

using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Utilities;

namespace MivaVex.SecurityManager.Reports.Utilities.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ReportDescriptorAttribute : Attribute
    {
        public string ReportName { get; set; }

        public ReportTypeEnum ReportType { get; set; }
        public bool IsReportGridGroupable { get; set; }
        public string ReportDescription { get; set; }

        public ReportTagEnum[] ReportTags { get; set; }

        public bool ColumnPickerVisible { get; set; }
        public bool IsTrendingReport { get; set; }

        public bool AutoGenerateReportInWizard { get; set; }

        public string ReportExportName { get; set; }

        public GridSelectionTypeEnum SelectionType { get; set; }

        public ReportDescriptorAttribute(ReportTypeEnum reportType, string name, string reportDescription = "", params ReportTagEnum[] reportTags)
        {
            ReportType = reportType;
            ReportName = name;
            // With no tags passed, params supplies an empty array, so ReportTags is not null.
            ReportTags = reportTags;

            // Only a description starting with "$" is treated as a resource key and resolved. An
            // empty string or any other text leaves ReportDescription null.
            if (!string.IsNullOrEmpty(reportDescription) && reportDescription.StartsWith("$"))
            {
                ReportDescription = StringResourceHandler.GetValue(reportDescription);
            }

            IsReportGridGroupable = false;
            ColumnPickerVisible = true;
            IsTrendingReport = false;
            AutoGenerateReportInWizard = false;
            SelectionType = GridSelectionTypeEnum.None;
        }
    }
}

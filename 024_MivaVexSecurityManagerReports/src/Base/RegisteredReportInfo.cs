/*
 * Holds a report's descriptive metadata: its name, type, tags, control type, filters, permission
 * requirements and grid options. An instance is built from a ReportDescriptorAttribute by sending
 * the attribute through a JSON round trip.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Reports.Base
{
    [TypeScript]
    public class RegisteredReportInfo
    {
        [TypeScriptIgnore]
        public String ReportExportName { get; set; }

        /// <summary>
        /// Returns null for a null descriptor. Otherwise it serializes the attribute to JSON and
        /// reads that JSON back as this type. Each property whose JSON name matches one here is
        /// copied, and the others keep their defaults.
        /// </summary>
        public static RegisteredReportInfo MapFromReportDescriptor(ReportDescriptorAttribute reportDescriptor)
        {
            if (reportDescriptor == null)
                return null;

            var jsonSerializerSettings = new JsonSerializerSettings();
            // With Replace, deserialization assigns new lists and dictionaries instead of adding
            // items into instances that already exist on the target, so ReportTags and Filters
            // hold only the descriptor's values.
            jsonSerializerSettings.ObjectCreationHandling = ObjectCreationHandling.Replace;

            return JsonConvert.DeserializeObject<RegisteredReportInfo>(JsonConvert.SerializeObject(reportDescriptor), jsonSerializerSettings);
        }

        public String ReportName { get; set; }
        public ReportTypeEnum ReportType { get; set; }
        public List<ReportTagEnum> ReportTags { get; set; }
        public ReportControlTypeEnum ControlType { get; set; }

        [TypeScriptIsNullable]
        public string ReportDescription { get; set; }
        public Dictionary<Guid, FilterSettings> Filters { get; set; }

        [TypeScriptIsNullable]
        public PointRBSBasePermissionsEnum? RequiredPermissions { get; set; }

        [TypeScriptIsNullable]
        public PointRBSBasePermissionsOperationEnum? PermissionsOperation { get; set; }

        public Boolean IsReportGridGroupable { get; set; }
        public Boolean ColumnPickerVisible { get; set; }

        public Boolean IsTrendingReport { get; set; }

        public Boolean AutoGenerateReportInWizard { get; set; }

        public GridSelectionTypeEnum SelectionType { get; set; }
    }
}

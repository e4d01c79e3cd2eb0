/*
 * Extends a principal hierarchy row for export by adding the object's URL, name, type and
 * inheritance flag to PrincipalHierarchyTreeViewModel. ObjectName and InheritsPermissions are
 * excluded from JSON and TypeScript and are marked export-only for Excel, so they reach the
 * spreadsheet but not the JSON data.
 */
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Utilities;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;

using TypeScript = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels
{
    public class ExportHierarchyTreeViewModels : PrincipalHierarchyTreeViewModel
    {
        /// <summary>
        /// Kept off the report itself but given export position -1, so exports can still write it;
        /// RelativeUrl is the on-screen link form.
        /// </summary>
        [ColumnDefinition(ExportPosition = -1, IsVisibleByDefault = false, HeaderText = "URL", IsAvailableOnReport = false, MinWidth = 400)]
        public string Url { get; set; }

        /// <summary>
        /// The target property is named by the string "Url" rather than nameof, so renaming Url
        /// would not update it.
        /// </summary>
        [ExternalLinkColumnDefinition("Url", IsPrintable = false, IsVisibleByDefault = false, HeaderText = "URL", MinWidth = 400)]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(Url);

        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.Excel, Position = 0, HeaderText = "SharePoint Object")]
        [JsonIgnore]
        [TypeScript.TypeScriptIgnore]
        public string ObjectName { get; set; }

        [ColumnDefinition(ExportPosition = 1, MinWidth = 150, IsVisibleByDefault = false)]
        public string ObjectType { get; set; }

        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.Excel, Position = 2)]
        [JsonIgnore]
        [TypeScript.TypeScriptIgnore]
        public bool InheritsPermissions { get; set; }

    }
}

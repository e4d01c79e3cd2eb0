/*
 * Describes one SharePoint object node in a flat hierarchy tree. Name drills to the object's
 * details view, and the raw Url is kept for export while the screen shows it as a relative link.
 * ObjectType and InheritsPermissions are derived on each read from the node's IsRootWeb, IsUnique,
 * SharePointObjectType and ListTemplateType. The Excel-only columns are kept out of JSON and
 * TypeScript.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Utilities;
using Newtonsoft.Json;
using System;

using TypeScript = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels
{
    [TypeScript.TypeScript]
    public class ObjectHierarchyTreeViewModel : BaseSpObjectFlatTreeNode
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.DetailsView, Position = 1, ExportPosition = 50, MinWidth = 400)]
        public override string Name { get; set; }

        [ColumnDefinition(ExportPosition = -1, IsVisibleByDefault = false, HeaderText = "URL", IsAvailableOnReport = false)]
        public override string Url { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public int? SiteID { get; set; }

        [ExternalLinkColumnDefinition("Url", IsPrintable = false, IsVisibleByDefault = true, HeaderText = "URL")]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(Url);

        [JsonIgnore]
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.Excel, Position = 0, HeaderText = "SharePoint Object")]
        [TypeScript.TypeScriptIgnore]
        public string ObjectName { get; set; }

        [ColumnDefinition(ExportPosition = 1, MinWidth = 150, IsVisibleByDefault = false)]
        public string ObjectType => SharePointObjectUtilities.GetObjectTypeDescription(IsRootWeb, SharePointObjectType, ListTemplateType);

        [JsonIgnore]
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.Excel, Position = 2)]
        [TypeScript.TypeScriptIgnore]
        public bool InheritsPermissions => !IsUnique && !IsRootWeb;
    }

}

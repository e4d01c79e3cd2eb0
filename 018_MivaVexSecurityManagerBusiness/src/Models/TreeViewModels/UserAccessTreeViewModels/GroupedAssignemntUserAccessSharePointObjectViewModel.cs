/*
 * Holds a flat-tree row for access grouped by assignment: a SharePoint object, the roles held on
 * it and how they were given. It shares the layout of the other access rows, but PermissionRoles
 * uses a plain ColumnDefinition and GivenThrough is shown under the "Details" header. Its export
 * subclass adds user-name columns that appear only in printable reports. Principal and the
 * child-only flag are excluded from JSON.
 */
using System;
using System.Linq;
using MivaVex.SecurityManager.Business.Utilities;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels
{
    [TypeScript]
    public class GroupedAssignemntUserAccessSharePointObjectViewModel : BaseSpObjectFlatTreeNode
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.BlankPage, ExportHeaderText = "SharePoint Object", MinWidth = 200)]
        public override string Name { get; set; }

        [ColumnDefinition(ExportPosition = 2, HeaderText = "URL", ExportDisplayValue = ExportValueTypeEnum.Text, IsVisibleByDefault = false, IsAvailableOnReport = false)]
        public override string Url { get; set; }

        [ExternalLinkColumnDefinition("Url",
            IsPrintable = false, HeaderText = "URL", Position = 2, IsVisibleByDefault = false, MinWidth = 250)]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(Url);

        /// <summary>
        /// A plain ColumnDefinition, unlike the MultipleAccessColumnDefinition that the other
        /// access rows use for this column.
        /// </summary>
        [ColumnDefinition(HeaderText = "Access", Position = 3, MinWidth = 190, Width = 190)]
        public virtual string PermissionRoles { get; set; }

        [JsonIgnore]
        public bool HasPermissionsOnChildObjectsOnly { get; set; }

        /// <summary>
        /// GivenThrough itself fills the "Details" column here. This model has no DetailsComplex
        /// list.
        /// </summary>
        [ColumnDefinition(HeaderText = "Details", Position = 4, MinWidth = 200, Tooltip = "Shows where the user got the permission from.")]
        public virtual string GivenThrough { get; set; }

        public int PermissionScopeID { get; set; }

        public bool NodeDisabled { get; set; }
        /// <summary>
        /// Non-nullable in this model, so a row without the value serializes as false. The other
        /// access rows use bool? for the same flag.
        /// </summary>
        public bool IsOnlySiteAdmin { get; set; }

        public int PrincipalId { get; set; }

        [JsonIgnore]
        public UserAccessPrincipalViewModel Principal { get; set; }
        [TypeScriptIsNullable]
        public int? SiteCollectionId { get; set; }
    }

    // Used for export only
    public class GroupedAssignemntUserAccessExportViewModel : GroupedAssignemntUserAccessSharePointObjectViewModel
    {
        /// <summary>
        /// The position of -10 is lower than every other column position in this type, placing the
        /// user's display name ahead of the inherited columns.
        /// </summary>
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.PrintableReports, Position = -10, HeaderText = "Name")]
        public string UserDisplayName { get; set; }

        /// <summary>
        /// JsonIgnore keeps Username out of JSON while UserDisplayName stays in, so Username
        /// reaches only the printable export.
        /// </summary>
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.PrintableReports, Position = -1)]
        [JsonIgnore]
        public string Username { get; set; }
    }
}

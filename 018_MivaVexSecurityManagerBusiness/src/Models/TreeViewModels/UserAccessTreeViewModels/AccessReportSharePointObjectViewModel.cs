/*
 * Holds one flat-tree row of the access report: a SharePoint object together with the access that
 * one principal has on it. Name, Url and RelativeUrl feed the object and link columns.
 * PermissionRoles, GivenThrough and Details fill the access columns. The principal's type,
 * external flag, sign-in and deletion state are copied onto the row for IUserIconFormatter.
 * Principal and the child-only flag stay out of JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels
{
    [TypeScript]
    public class AccessReportSharePointObjectViewModel : BaseSpObjectFlatTreeNode, IUserIconFormatter
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.BlankPage, ExportHeaderText = "SharePoint Object", MinWidth = 200)]
        public override string Name { get; set; }

        [ColumnDefinition(ExportPosition = 2, HeaderText = "URL", ExportDisplayValue = ExportValueTypeEnum.Text, IsVisibleByDefault = false, IsAvailableOnReport = false)]
        public override string Url { get; set; }

        /// <summary>
        /// The link column is tied to Url by the string "Url", so both properties must keep their
        /// names together.
        /// </summary>
        [ExternalLinkColumnDefinition("Url",
            IsPrintable = false, HeaderText = "URL", Position = 2, IsVisibleByDefault = false, MinWidth = 250)]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(Url);

        [MultipleAccessColumnDefinition(HeaderText = "Access", Position = 3, MinWidth = 190, Width = 190)]
        public virtual string PermissionRoles { get; set; }

        /// <summary>
        /// JsonIgnore keeps this flag out of the serialized row, so only server-side code sees it.
        /// </summary>
        [JsonIgnore]
        public bool PermissionsOnChildObjectsOnly { get; set; }

        [ColumnDefinition(Position = 4, MinWidth = 50, Width = 190)]
        public virtual string GivenThrough { get; set; }

        public int PermissionScopeID { get; set; }

        public bool NodeDisabled { get; set; }
        
        [TypeScriptIsNullable]
        public bool? IsOnlySiteAdmin { get; set; }

        public int PrincipalId { get; set; }

        /// <summary>
        /// Only PrincipalId goes into JSON. The full Principal object is excluded and lives only in
        /// memory.
        /// </summary>
        [JsonIgnore]
        public UserAccessPrincipalViewModel Principal { get; set; }
        
        [TypeScriptIsNullable]
        public int? SiteCollectionId { get; set; }
        
        public PrincipalTypeEnum PrincipalType { get; set; }
        public bool IsExternalUser { get; set; }
        /// <summary>
        /// Nullable booleans have three states here. Null means the value is unknown, which is
        /// different from false.
        /// </summary>
        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }
        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }
        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        /// <summary>
        /// Starts as an empty list so the Details column never receives a null collection from a
        /// newly built row.
        /// </summary>
        [UserAccessDetailsColumnDefinition(Position = 5, HeaderText = "Details", MinWidth = 200, Tooltip = "Shows where the user got the permission from.", PrintableFormatType = ExportFormatTypeEnum.TextContent)]
        public virtual List<DetailsComplex> Details { get; set; } = new List<DetailsComplex>();
    }
}

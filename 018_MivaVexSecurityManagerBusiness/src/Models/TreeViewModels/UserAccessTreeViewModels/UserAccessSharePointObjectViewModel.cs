/*
 * Holds the main user-access row: one SharePoint object together with a principal's access on it,
 * plus DetailsComplex, one entry of the chain that explains how the access was granted. Several
 * display properties are gated on EntityType: Url, ObjectType and SiteTypeLabel return a value
 * only for site collections or webs. Their JsonIgnore export counterparts, SharePointObjectUrl,
 * SharePointObjectTypeExportValue and SiteTypeLabelExportValue, return a value for every row. Url
 * writes through to SharePointObjectUrl, so one stored value serves both the grid and the export.
 * DetailsText shows the last entry of the Details chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Business.Utilities;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.UserActions;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Containers;
using MivaVex.SecurityManager.Base.Enums.InformationAccess;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels
{
    [TypeScript]
    public class UserAccessSharePointObjectViewModel : BaseSpObjectFlatTreeNode, IUserIconFormatter
    {
        [DrillColumnDefinition(LinkTargetTypeEnum.BlankPage, PrintableFormatType = ExportFormatTypeEnum.TextContent, MinWidth = 200)]
        public override string Name { get; set; }

        [ColumnDefinition(PrintableFormatType = ExportFormatTypeEnum.TextContent, HeaderText = "URL", IsVisibleByDefault = false, IsAvailableOnReport = false)]
        public override string Url
        {
            get
            {
                // Only site-collection and web rows expose a URL. Any other entity type reads
                // null, even when a URL was assigned.
                if (this.EntityType == EntityTypeEnum.SiteCollection || this.EntityType == EntityTypeEnum.Web)
                {
                    return this.SharePointObjectUrl;
                }
                return null;
            }
            // The setter always stores the value, whatever the entity type. For example, after
            // setting Url on a list row, Url reads null but SharePointObjectUrl and its export
            // column still hold the value.
            set { SharePointObjectUrl = value; }
        }

        [ColumnDefinition(HeaderText = "Site Type", MinWidth = 200, IsVisibleByDefault = false, IsPrintable = false)]
        public override string SiteTypeLabel
        {
            get
            {
                // Both conditions must hold. A site-collection row whose object type is not Web,
                // or a web-level entity, gets "".
                if (this.EntityType == EntityTypeEnum.SiteCollection && this.SharePointObjectType == SharePointObjectTypeEnum.Web)
                {
                    return SiteType.GetDescription();
                }
                return "";
            }
        }

        [ExternalLinkColumnDefinition("Url",
            IsPrintable = false, HeaderText = "URL", Position = 2, IsVisibleByDefault = false, MinWidth = 250)]
        public string RelativeUrl => UrlUtilities.GetRelativeUrl(Url);

        [ColumnChooserColumnDefinition(IsPrintable = false, Position = 3)]
        public string ObjectType
        {
            get
            {
                // Rows other than site collections and webs get null here. The export column
                // SharePointObjectTypeExportValue computes the type for every row.
                if (EntityType != EntityTypeEnum.SiteCollection && EntityType != EntityTypeEnum.Web)
                {
                    return null;
                }
                return SharePointObjectUtilities.GetObjectTypeDescription(IsRootWeb,
                    SharePointObjectType, ListTemplateType);
            }
        }

        [MultipleAccessColumnDefinition(HeaderText = "Access", Position = 4, MinWidth = 190, Width = 190)]
        public virtual string PermissionRoles { get; set; }

        /// <summary>
        /// Not tied to any column attribute, but it is included in the JSON row.
        /// </summary>
        public bool IsMultipleAccess { get; set; }

        [JsonIgnore]
        public bool PermissionsOnChildObjectsOnly { get; set; }

        [ColumnDefinition(Position = 5, MinWidth = 50, Width = 190)]
        public virtual string GivenThrough { get; set; }

        [UserAccessDetailsColumnDefinition(Position = 6, HeaderText = "Details", MinWidth = 200, Tooltip = "Shows where the user got the permission from.", PrintableFormatType = ExportFormatTypeEnum.TextContent)]
        public virtual string DetailsText
        {
            get
            {
                // The null-conditional Any() yields null for a missing list and false for an empty
                // one. Testing != true returns "" in both cases before any indexing.
                if (this.Details?.Any() != true)
                {
                    return "";
                }

                // Takes the last entry's Name. For example, a chain [Site, Group, User] shows
                // "User". The guard above ensures Count - 1 is at least 0.
                return this.Details[this.Details.Count - 1].Name;

            }
        }

        public int PermissionScopeID { get; set; }

        public bool NodeDisabled { get; set; }

        public bool? IsOnlySiteAdmin { get; set; }

        public int PrincipalId { get; set; }

        [JsonIgnore]
        public UserAccessPrincipalViewModel Principal { get; set; }
        
        [JsonIgnore]
        [ExportOnlyColumnDefinition(ExportPosition = 1, HeaderText = "SharePoint Object", PrintableFormatType = ExportFormatTypeEnum.PrintableReports)]
        public string SharePointObjectName { get; set; }

        [JsonIgnore]
        [ExportOnlyColumnDefinition(ExportPosition = 2, HeaderText = "URL", PrintableFormatType = ExportFormatTypeEnum.PrintableReports)]
        public string SharePointObjectUrl { get; set; }

        [JsonIgnore]
        [ExportOnlyColumnDefinition(ExportPosition = 3, HeaderText = "Object Type", PrintableFormatType = ExportFormatTypeEnum.PrintableReports)]
        public string SharePointObjectTypeExportValue => SharePointObjectUtilities.GetObjectTypeDescription(IsRootWeb,
                    SharePointObjectType, ListTemplateType);

        [JsonIgnore]
        [ExportOnlyColumnDefinition(HeaderText = "Site Type", MinWidth = 200, PrintableFormatType = ExportFormatTypeEnum.PrintableReports)]
        public string SiteTypeLabelExportValue => SiteType.GetDescription();

        [TypeScriptIsNullable]
        public int? SiteCollectionId { get; set; }
        
        [JsonIgnore]
        public int SortOrder { get; set; }
        public PrincipalTypeEnum PrincipalType { get; set; }
        public bool IsExternalUser { get; set; }
        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }
        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }
        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        [TypeScriptIgnore]
        public override List<string> Actions => ActionsHelper.GetActions(this, ReportTypeEnum.UserAccesses);

        [JsonIgnore]
        public UserAccessGivenThroughEnum GivenThroughType { get; set; }

        /// <summary>
        /// Has no initializer, so it is null unless assigned.
        /// </summary>
        public IEnumerable<int> PermissionRoleIDs { get; set; }
        public int SharePointObjectId { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public PrincipalTypeEnum PermissionPrincipalType { get; set; }

        public int? LinkType { get; set; }
        public UnifiedGroupMemberTypeEnum RoleType { get; set; }
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.PrintableReports, Position = -1)]
        public virtual string Username { get; set; }
        /// <summary>
        /// Starts empty so DetailsText returns "" until entries are added. The order of the entries
        /// matters, because only the last one is shown.
        /// </summary>
        public virtual List<DetailsComplex> Details { get; set; } = new List<DetailsComplex>();
    }
    
    /// <summary>
    /// One entry in a Details chain. It records the entity's type, name, optional database and
    /// group IDs, and whether the access was direct or came through a sharing link. The user and
    /// group fields feed the three formatter interfaces it implements.
    /// </summary>
    [TypeScript]
    public class DetailsComplex : IUserIconFormatter, ISecurityGroupTypeFormatter, IGroupTypeFormatter
    {
        public EntityTypeEnum EntityType { get; set; }
        public string Name { get; set; }
        [TypeScriptIsNullable]
        public int? DatabaseId { get; set; }
        [TypeScriptIsNullable]
        public bool? IsDirectlyGiven { get; set; }
        [TypeScriptIsNullable]
        public bool? IsSharingLink { get; set; }
        [TypeScriptIsNullable]
        public int? GroupId { get; set; }
        public PrincipalTypeEnum PrincipalType { get; set; }
        public bool IsExternalUser { get; set; }
        [TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }
        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }
        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }
        [TypeScriptIsNullable]
        public SiteTypeEnum? SiteType { get; set; }
        public SecurityGroupTypeEnum GroupType { get; set; }
    }

}

/*
 * Represents one principal in a flat permissions hierarchy tree, with its identity, status flags
 * and parent relationships. Two display strings, PrincipalTypeDescription and SignInStatus, are
 * recomputed on each read from PrincipalType, ArtificialGroupType, EntityType and SignInEnabled.
 * Permission values travel as JSON extension data rather than as declared properties. The
 * interface's DatabaseId is routed to the inherited DatabaseId.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.Interfaces.Permissions;
using System.Collections.Generic;

using TypeScript = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels
{
    [TypeScript.TypeScript]
    public class PrincipalHierarchyTreeViewModel : FlatTreeListData, ISharingLinksPrincipal, IUserIconFormatter, IPrincipalPermissionRolesInfo
    {
        public PrincipalTypeEnum PrincipalType { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        [EmailColumnDefinition(IsVisibleByDefault = false, MinWidth = 300)]
        public string Email { get; set; }

        [ColumnChooserColumnDefinition(HeaderText = "Principal Type", MinWidth = 200)]
        public string PrincipalTypeDescription
        {
            get
            {
                // For sharing-link principals the text depends on ArtificialGroupType.
                // AnonymousAccessLink gives "Sharing Link" and ExternalShareLink gives an empty
                // cell. Any other or null value falls through to the enum description, as for
                // every principal that is not a link.
                if (PrincipalType == PrincipalTypeEnum.SharingLink)
                {
                    if (ArtificialGroupType == ArtificialGroupTypeEnum.AnonymousAccessLink)
                    {
                        return "Sharing Link";
                    }
                    else if (ArtificialGroupType == ArtificialGroupTypeEnum.ExternalShareLink)
                    {
                        return string.Empty;
                    }

                    return PrincipalType.GetDescription();
                }
                return PrincipalType.GetDescription();
            }
        }

        [BoolColumnDefinition(IsVisibleByDefault = false, MinWidth = 150)]
        public bool IsExternalUser { get; set; }

        [BoolColumnDefinition(IsVisibleByDefault = false, MinWidth = 150)]
        public bool? IsDeleted { get; set; }

        [BoolColumnDefinition(IsVisibleByDefault = false, MinWidth = 150)]
        public bool? IsLicensed { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public bool? SignInEnabled { get; set; }

        [ColumnChooserColumnDefinition(HeaderText = "Sign-in Status", MinWidth = 150)]
        public string SignInStatus
        {
            get
            {
                // Non-user rows always give an empty cell. For users, a null SignInEnabled also
                // gives an empty cell, false gives "Blocked" and true gives "Allowed".
                if (EntityType != EntityTypeEnum.User)
                    return string.Empty;
                else if (!SignInEnabled.HasValue)
                    return "";
                else if (!SignInEnabled.Value)
                    return "Blocked";
                else
                    return "Allowed";
            }
        }

        [JsonIgnore]
        [ExportOnlyColumnDefinition(ExportFormatTypeEnum.Excel)]
        public string GivenThrough { get; set; }

        /// <summary>
        /// Under Newtonsoft's JsonExtensionData, JSON properties that match no declared member are
        /// collected here on read. Each entry is written back as a top-level property on write.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> DynamicPermissions { get; set; }

        public List<int> PermissionRoleIDs { get; set; }

        /// <summary>
        /// Explicit implementation: reading or writing the interface's DatabaseId goes straight to
        /// the inherited DatabaseId, so both always hold the same value.
        /// </summary>
        int IPrincipalPermissionRolesInfo.DatabaseId { get => DatabaseId; set => DatabaseId = value; }

        public int SharePointObjectId { get; set; }

        /// <summary>
        /// Kept out of JSON output.
        /// </summary>
        [JsonIgnore]
        public int? GroupSharingLinkKindID { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public SiteTypeEnum? ParentSiteType { get; set; }

        public int PrincipalParentId { get; set; }

        public PrincipalTypeEnum PrincipalParentType { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public UnifiedGroupMemberTypeEnum? GroupRoleType { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public int? ParentConnectedUnifiedGroupId { get; set; }

        [TypeScript.TypeScriptIsNullable]
        public int? SiteID { get; set; }
    }
}

/*
 * Row model for a user's permissions tree, giving each SharePoint object's access roles, how they
 * were given and the principal's identity. Type is derived from PrincipalType and
 * ArtificialGroupType. The IPrincipalPermissionRolesInfo DatabaseId is routed to the base
 * DatabaseId, so both names share one value. EntityType is fixed to PERMISSION, and AuditItem
 * starts as an empty list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Interfaces.Permissions;

namespace MivaVex.SecurityManager.Business.Models.TreeViewModels
{
    [TypeScript]
    public class UserPermissionsTreeViewModel : TreeListData, ISharingLinksPrincipal, IUserIconFormatter, IPrincipalPermissionRolesInfo, IAuditRowInfoData
    {
        /// <summary>
        /// The drill column links to the SharePoint object.
        /// </summary>
        [DrillColumnDefinition(LinkTargetTypeEnum.SharePointObject, MinWidth = 200)]
        public override string Name { get; set; }
        public override EntityTypeEnum EntityType => EntityTypeEnum.PERMISSION;

        /// <summary>
        /// Text of the roles; PermissionRoleIDs holds the matching ids, set on its own.
        /// </summary>
        [ColumnDefinition(HeaderText = "Access", Position = 2, MinWidth = 150)]
        public String PermissionRoles { get; set; }

        [ColumnDefinition(Position = 3, MinWidth = 150)]
        public String Type
        {
            // Only SPECIAL_GROUP looks at ArtificialGroupType: with a value, that value's
            // description is shown. Without one, or for any other principal type, PrincipalType's
            // description is shown. For example, a SPECIAL_GROUP with no artificial type shows the
            // SPECIAL_GROUP description.
            get
            {
                if (PrincipalType == PrincipalTypeEnum.SPECIAL_GROUP)
                {
                    return ArtificialGroupType.HasValue ? ArtificialGroupType.GetDescription() : PrincipalType.GetDescription();
                }
                else
                {
                    return PrincipalType.GetDescription();
                }
            }
        }

        /// <summary>
        /// Export-only column.
        /// </summary>
        [ExportOnlyColumnDefinition] public String GivenThrough { get; set; }

        public String Username { get; set; }

        [TypeScriptIsNullable] public Int32? PrincipalParentId { get; set; }

        [TypeScriptIsNullable] public Int32? ParentNodeId { get; set; }

        /// <summary>
        /// Excluded from Newtonsoft JSON output.
        /// </summary>
        [JsonIgnore]
        public Int32? GroupSharingLinkKindID { get; set; }

        public List<Int32> PermissionRoleIDs { get; set; }

        public Int32 SharePointObjectId { get; set; }

        public PrincipalTypeEnum PrincipalType { get; set; }
        public Boolean IsExternalUser { get; set; }
        public Boolean IsAdmin { get; set; }
        [TypeScriptIsNullable]
        public Boolean? SignInEnabled { get; set; }
        [TypeScriptIsNullable]
        public Boolean? IsDeleted { get; set; }
        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; set; }

        /// <summary>
        /// Explicit interface member that reads and writes base.DatabaseId, so a change through the
        /// interface shows on the row and back.
        /// </summary>
        int IPrincipalPermissionRolesInfo.DatabaseId { get => base.DatabaseId; set => base.DatabaseId = value; }

        [TypeScriptIsNullable]
        public UnifiedGroupMemberTypeEnum? RoleType { get; set; }

        [TypeScriptIsNullable]
        public Int32? ParentConnectedUnifiedGroupId { get; set; }

        public AuditInfoEnum AuditInfoType { get; set; }
        /// <summary>
        /// Starts as an empty list, so readers need not null-check unless a caller assigns null.
        /// </summary>
        public List<string> AuditItem { get; set; } = new List<string>();

    }
}

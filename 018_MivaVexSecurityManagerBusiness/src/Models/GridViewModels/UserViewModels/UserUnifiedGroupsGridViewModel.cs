/*
 * Holds a row for a group a user belongs to. It has the group name linked through UnifiedGroupId,
 * the group email, the group type text, the user's role, an export-only user display name, and a
 * user email marked IsAvailableOnReport = false. GroupTypeDisplayName switches on GroupType:
 * unified groups show the site type's description, and all other types show the group type's own
 * description.
 */
using System;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Model.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Model.BaseModels.BasePrincipalViewModels;
using MivaVex.SecurityManager.Base.Model.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels
{
    [TypeScript]
    public class UserUnifiedGroupsGridViewModel : BaseGroupViewModel, IGroupTypeFormatter
    {
        /// <summary>
        /// Linked through the nullable UnifiedGroupId; nameof keeps the link in step with that
        /// property's name.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(UnifiedGroupId), entityType: EntityTypeEnum.UnifiedGroup, linkTargetType: LinkTargetTypeEnum.Blade, Position = 1, MinWidth = 200)]
        public override string Name { get; set; }

        [TypeScriptIsNullable]
        public int? UnifiedGroupId { get; set; }

        public int PrincipalId { get; set; }

        [ColumnDefinition(Position = 4, MinWidth = 100)]
        public string Role { get; set; }

        [ExportOnlyColumnDefinition]
        public string UserDisplayName { get; set; }

        [EmailColumnDefinition(IsAvailableOnReport = false, MinWidth = 300)]
        public string UserEmail { get; set; }
        
        [TypeScriptIsNullable]
        public int? ConnectedSiteCollectionID { get; set; }

        public string GroupGuid { get; set; }
        /// <summary>
        /// Held alongside the Role string; both are set separately, and nothing here derives one
        /// from the other.
        /// </summary>
        public UnifiedGroupMemberTypeEnum RoleTypeEnum { get; set; }

        [ColumnDefinition(HeaderText = "Group Type", Position = 3, MinWidth = 220)]
        public string GroupTypeDisplayName
        {
            // For any GroupType other than UnifiedGroup, the result is that type's description.
            // For UnifiedGroup, a null SiteType makes the ?. yield null rather than an empty
            // string.
            get
            {
                if (GroupType != SecurityGroupTypeEnum.UnifiedGroup)
                {
                    return GroupType.GetDescription();
                }
                return SiteType?.GetDescription();
            }
        }

        public SecurityGroupTypeEnum GroupType { get; set; }

        [EmailColumnDefinition(Position = 2, MinWidth = 300)]
        public string Email { get; set; }

        /// <summary>
        /// Nullable and read only for unified groups, through GroupTypeDisplayName above.
        /// </summary>
        [TypeScriptIsNullable]
        public SiteTypeEnum? SiteType { get; set; }
    }
}

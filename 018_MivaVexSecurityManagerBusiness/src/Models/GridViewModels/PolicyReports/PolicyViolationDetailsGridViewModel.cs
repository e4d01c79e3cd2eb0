/*
 * One row per policy violation in a site-based details grid. PolicyType drives both EntityType and
 * IsExternalUser. The formatter fields for user icon, policy icon and task status live on the row.
 * Column order is set by Position: name 0, resource type 1, policy 10, reviewers 11, requested 12,
 * status 13. The history subclass adds comment 14. Completion data arrives as separate name,
 * principal type, id and date fields.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.FilterHooks;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Model.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports
{
    [TypeScript]
    public class PolicyViolationDetailsGridViewModel: BaseSiteViewModel, IUserIconFormatter, IPolicyIconFormatter, ITaskStatusFormatter
    {
        /// <summary>
        /// Links by PolicyViolationId to the violation-history entity in a modal.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(PolicyViolationId), EntityTypeEnum.PolicyViolationHistory, 
            LinkTargetTypeEnum.Modal, MinWidth = 200, Position = 0)]
        public override string Name { get; set; }

        [PolicyColumnDefinition(Position = 10, MinWidth = 200)]
        public string PolicyName { get; set; }

        /// <summary>
        /// Not a column itself. It selects EntityType and IsExternalUser and feeds the policy icon
        /// formatter.
        /// </summary>
        public PolicyTypeEnum PolicyType { get; set; }

        [UsersListColumnDefinition(Position = 11, MinWidth = 250, IsDrillable = true)]
        public List<BaseUserViewModel> Reviewers { get; set; }

        [DateColumnDefinition(MinWidth = 150, Position = 12)]
        public DateTime RequestedDate { get; set; }

        public TaskStatusEnum Status { get; set; }

        public int PolicyViolationId { get; set; }

        /// <summary>
        /// Declared with new, so it hides the inherited member only when accessed through this type
        /// or a subtype. Code holding a base reference still reads the base value. Every row here
        /// reports User.
        /// </summary>
        public new PrincipalTypeEnum PrincipalType => PrincipalTypeEnum.User;
        /// <summary>
        /// True only for rows of the guest users expiration policy, whose resources are guest users.
        /// </summary>
        public new bool IsExternalUser => PolicyType == PolicyTypeEnum.ExternalUsersExpiration;

        /// <summary>
        /// Also hides a base member with new, so values set through a base-type reference land on
        /// the other property.
        /// </summary>
        [TypeScriptIsNullable]
        public new bool? SignInEnabled { get; set; }

        [TypeScriptIsNullable]
        public bool? IsDeleted { get; set; }

        [TypeScriptIsNullable]
        public ArtificialGroupTypeEnum? ArtificialGroupType { get; }

        /// <summary>
        /// Orphaned groups and teams map to User. PermissionsReport and every other policy type map
        /// to Site. For example, an ExternalUsersExpiration row reports Site, even though
        /// IsExternalUser is true for it.
        /// </summary>
        public override EntityTypeEnum EntityType 
        {
            get
            {
                switch (this.PolicyType)
                {
                    case PolicyTypeEnum.OrphanedGroupsAndTeams:
                        return EntityTypeEnum.User;

                    case PolicyTypeEnum.PermissionsReport:
                        return EntityTypeEnum.Site;

                    default:
                        return EntityTypeEnum.Site;
                }
            }
        }

        /// <summary>
        /// The status column, headed "Status", shows the completer's display name and is tied to
        /// CompletedByPrincipalId.
        /// </summary>
        [TypeScriptIsNullable]
        [TaskStatusColumnDefinition(nameof(CompletedByPrincipalId), HeaderText = "Status", MinWidth = 200, Position = 13, HasIcon = false)]
        public string CompletedByDisplayName { get; set; }

        /// <summary>
        /// All four completion fields are nullable so an open violation can leave every one of them
        /// empty.
        /// </summary>
        [TypeScriptIsNullable]
        public PrincipalTypeEnum? CompletedByPrincipalType { get; set; }

        [TypeScriptIsNullable]
        public int? CompletedByPrincipalId { get; set; }

        [TypeScriptIsNullable]
        public DateTime? CompletedOn { get; set; }

        /// <summary>
        /// Derived from the inherited SiteType description. It is listed at position 1 but hidden
        /// until the user turns it on.
        /// </summary>
        [ColumnDefinition(HeaderText = "Resource Type", MinWidth = 200, Position = 1, IsVisibleByDefault =false)]
        public string SiteTypeDescription => SiteType.GetDescription();

        /// <summary>
        /// Virtual with no column attribute, so the comment is carried but not shown here.
        /// Subclasses can override it to add a column.
        /// </summary>
        [TypeScriptIsNullable]
        public virtual string Comment { get; set; }
    }

    /// <summary>
    /// The only difference is that Comment becomes a visible column at position 14.
    /// </summary>
    public class PolicyViolationHistoryDetailsGridViewModel : PolicyViolationDetailsGridViewModel
    {
        [ColumnDefinition(MinWidth = 200, Position = 14)]
        public override string Comment { get; set; }
    }
}

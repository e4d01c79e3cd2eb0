/*
 * One row per permissions-review policy. Several columns are computed from a raw field: review
 * scope, recurrence and enabled status, each turned into text. Creator and last-modifier names
 * link through the nullable CreatedById and LastModifiedById. EntityType is Policy and
 * PrincipalType is User on every row. The last-modified columns are hidden by default.
 */
using System;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks.Policies;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks.Policies
{
    [TypeScript]
    public class PermissionsReviewPoliciesOverviewGridViewModel : GridRowData
    {
        [IconOnlyColumnDefinition(MinWidth = 150, HeaderText = "Policy")]
        public override string Name { get; set; }

        public override EntityTypeEnum EntityType => EntityTypeEnum.Policy;
        
        [TypeScriptIsNullable]
        public int? CreatedById { get; set; }

        /// <summary>
        /// Every row reports User, matching the user links in the CreatedBy and LastModifiedBy
        /// columns.
        /// </summary>
        public PrincipalTypeEnum PrincipalType => PrincipalTypeEnum.User;
        
        /// <summary>
        /// Linked through CreatedById with the default link target. CreatedById is nullable, so a
        /// row may have a name with no link id.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(CreatedById), EntityTypeEnum.User, default(LinkTargetTypeEnum), HeaderText = "Created By",
            MinWidth = 200)]
        public string CreatedBy { get; set; }
        
        /// <summary>
        /// Text comes from the ReviewScope description, so the column changes only through
        /// ReviewScope.
        /// </summary>
        [ColumnDefinition(HeaderText = "Review Scope", MinWidth = 200)]
        public string ReviewScopeText => ReviewScope.GetDescription();

        public ReviewScopeEnum ReviewScope { get; set; }
        
        /// <summary>
        /// For example, a Recurrence of 3 gives "Every 3 month(s)". No check limits the number, so
        /// 0 shows "Every 0 month(s)".
        /// </summary>
        [ColumnDefinition(HeaderText = "Recurrence", MinWidth = 150, Width = 150)]
        public string RecurrenceText => $"Every {Recurrence} month(s)";

        public int Recurrence { get; set; }
        
        public bool IsEnabled { get; set; }
        
        /// <summary>
        /// Derived from IsEnabled: true shows "Enabled" and false shows "Disabled".
        /// </summary>
        [ColumnDefinition(MinWidth = 120, Width = 120)]
        public string Status
        {
            get
            {
                return IsEnabled ? "Enabled" : "Disabled";
            }
        }
        
        /// <summary>
        /// Shows the date only. Nullable, so a policy can have no scheduled review.
        /// </summary>
        [DateColumnDefinition(MinWidth = 150, Width = 150, DateOnly = true)]
        [TypeScriptIsNullable]
        public DateTime? NextReview { get; set; }
        
        [TypeScriptIsNullable]
        public int? LastModifiedById { get; set; }
        
        /// <summary>
        /// Linked through LastModifiedById and hidden until the user turns the column on.
        /// </summary>
        [DrillToLinkedColumnDefinition(nameof(LastModifiedById), EntityTypeEnum.User, default(LinkTargetTypeEnum),
            HeaderText = "Last Modified By",
            MinWidth = 250, IsVisibleByDefault = false)]
        public string LastModifiedBy { get; set; }

        [DateColumnDefinition(MinWidth = 230, Width = 230, IsVisibleByDefault = false)]
        [TypeScriptIsNullable]
        public DateTime? LastModifiedOn { get; set; }

        /// <summary>
        /// Has no column attribute, so it is carried with the row without being displayed.
        /// </summary>
        public ContentLevelDisplayEnum ContentLevel { get; set; }
    }
}

/*
 * Specializes the permissions-review task details row for the governance view. It re-annotates the
 * site name as a drill link to a workspace keyed by SiteId and re-annotates reviewers as a
 * drillable list column with a custom tooltip. It also fixes IsGovernanceView to true, so any code
 * reading that flag treats every instance as a governance row.
 */
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Utilities;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Actions;
using MivaVex.SecurityManager.Business.Reports.Attributes.ColumnDefinitionAttributes;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.ColumnDefinitionAttributes;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels
{
    public class GovernanceTaskDetailsViewModel : PermissionsReviewTaskDetailsViewModel
    {
        [DrillToLinkedColumnDefinition(nameof(SiteId), EntityTypeEnum.Workspace, LinkTargetTypeEnum.Internal, HeaderText = "Name", Position = 1)]
        public override string SiteName { get; set; }

        [UsersListColumnDefinition(HeaderText = "Reviewer(s)", Position = 3, MinWidth = 100, HasIcon = false, IsListColumn = true, 
            HasListCustomTooltip = true, IsDrillable = true)]
        public override List<PermissionsReviewerUserViewModel> Reviewers { get; set; }

        public override bool IsGovernanceView => true;
    }
}

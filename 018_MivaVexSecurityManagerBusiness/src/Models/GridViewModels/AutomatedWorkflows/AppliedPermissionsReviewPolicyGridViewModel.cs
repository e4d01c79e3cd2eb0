using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks.Policies;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.AutomatedWorkflows {

    /// <summary>
    /// Policy row for permissions reviews; the type is fixed, so the inherited setter cannot change
    /// it.
    /// </summary>
    [TypeScript]
    public class AppliedPermissionsReviewPolicyGridViewModel : AppliedPoliciesGridViewModel {
        /// <summary>
        /// Overrides the settable base property with a constant, so a value assigned in the base
        /// setter is ignored here.
        /// </summary>
        public override PolicyTypeEnum PolicyType {
            get {
                return PolicyTypeEnum.PermissionsReviewPolicy;
            }
        }

        /// <summary>
        /// Gets or sets the recurrence of this policy. Reviews for specified scope should be started in every X days
        /// for each instance which this policy is applied to.
        /// </summary>
        public int Recurrence { get; set; }

        /// <summary>
        /// Gets or sets the scope of the permissions review autopolicy.
        /// </summary>
        public ContentLevelDisplayEnum ContentLevel { get; set; }

        /// <summary>
        /// Gets or sets the options for the review scope
        /// </summary>
        public ReviewScopeEnum ReviewScope { get; set; }

        /// <summary>
        /// Gets or sets The default reviewers policy option for Classic sites
        /// </summary>
        public ReviewerSharePointRoleTypeEnum ClassicSiteReviewers { get; set; }

        /// <summary>
        /// Gets or sets The default reviewers policy option for Modern sites connected to a group
        /// </summary>
        public ReviewerSharePointRoleTypeEnum UnifiedGroupSiteReviewers { get; set; }

        /// <summary>
        /// Gets or sets The default reviewers policy option for OneDrives
        /// </summary>
        public ReviewerSharePointRoleTypeEnum OneDriveReviewers { get; set; }

        /// <summary>
        /// Gets or sets The default reviewers policy option for Private Teams channels
        /// </summary>
        public ReviewerSharePointRoleTypeEnum PrivateChannelReviewers { get; set; }
    }
}

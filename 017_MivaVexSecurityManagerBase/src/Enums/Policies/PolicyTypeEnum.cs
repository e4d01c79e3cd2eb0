/*
 * Policy kinds are numbered 0 to 12, and many extra names share the values of the first five
 * members. Because several names share one value, a value-to-name lookup such as ToString may
 * return any of them. Each alias therefore repeats the Description text of the member it equals,
 * so the text read from the attribute stays the same whichever name comes back.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    [TypeScript]
    public enum PolicyTypeEnum
    {
        /// <summary>
        /// MinGroupOwners is 0, so default(PolicyTypeEnum) and an unset field read as this policy
        /// and as all of its aliases.
        /// </summary>
        [Description("Minimum Number of Owners")]
        MinGroupOwners,
        [Description("Maximum Number of Owners")]
        MaxGroupOwners,
        [Description("Guest Users Expiration")]
        ExternalUsersExpiration,
        [Description("Orphaned Resources")]
        OrphanedGroupsAndTeams,
        [Description("Access Review")]
        PermissionsReview,
        /// <summary>
        /// The implicit numbering above gives 0 to 4, so the explicit 5 continues it. From here on,
        /// the members carry no Description attribute.
        /// </summary>
        ExternalSharingReport = 5,
        ActivitiesBasedPolicy = 6,
        RegularUsersExpirationPolicies = 7,
        AutomatedWorkflowPolicy = 8,
        GovernanceAutomation = 9,
        PermissionsReport = 10,
        PrivacySyncPolicy = 11,
        SiteConfigurationPolicy_BrokenPermissions = 12,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Minimum Number of Owners")] AUTOMATED_WORKFLOW_MIN_OWNERS = MinGroupOwners,
        /// <summary>
        /// Enum.Parse with any alias name yields the same number as the member it equals, here 0.
        /// </summary>
        [Description("Minimum Number of Owners")] MinOwnersPerSite = MinGroupOwners,
        [Description("Minimum Number of Owners")] MinimumGroupOwnersPolicy = MinGroupOwners,
        [Description("Minimum Number of Owners")] GroupOwners = MinGroupOwners,
        [Description("Maximum Number of Owners")] AUTOMATED_WORKFLOW_MAX_OWNERS = MaxGroupOwners,
        [Description("Maximum Number of Owners")] MaxOwnersPerSite = MaxGroupOwners,
        [Description("Maximum Number of Owners")] MaximumGroupOwnersPolicy = MaxGroupOwners,
        [Description("Maximum Number of Owners")] GroupOwnersMaximumPolicy = MaxGroupOwners,
        [Description("Maximum Number of Owners")] GroupExpiration = MaxGroupOwners,
        [Description("Guest Users Expiration")] ExternalUserExpirationPolicy = ExternalUsersExpiration,
        [Description("Guest Users Expiration")] ExternalUsersExpirationPolicies = ExternalUsersExpiration,
        [Description("Guest Users Expiration")] ExternalUsersExpirationPolicy = ExternalUsersExpiration,
        [Description("Guest Users Expiration")] UserExternalAccountExpiration = ExternalUsersExpiration,
        [Description("Orphaned Resources")] AUTOMATED_WORKFLOW_ORPHANED_RESOURCES = OrphanedGroupsAndTeams,
        [Description("Orphaned Resources")] OrphanedGroups = OrphanedGroupsAndTeams,
        [Description("Orphaned Resources")] OrphanedGroupsAndTeamsPolicy = OrphanedGroupsAndTeams,
        [Description("Orphaned Resources")] OrphanedResources = OrphanedGroupsAndTeams,
        [Description("Access Review")] PermissionReviewPolicy = PermissionsReview,
        [Description("Access Review")] PermissionsReviewPolicy = PermissionsReview
    }
}

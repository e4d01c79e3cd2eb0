/*
 * Task categories numbered 1 to 4, each with a description that its aliases repeat, so any name
 * for a value yields the same display text.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.ComponentModel;

namespace MivaVex.SecurityManager.Base.Enums.Tasks
{
    [TypeScript]
    public enum TaskCategoryEnum
    {
        /// <summary>
        /// Numbering starts at 1, so default(TaskCategoryEnum) is 0 and matches no category.
        /// </summary>
        [Description("Access Review")]
        PermissionOverview = 1,
        [Description("Lifecycle Management")]
        LifecycleManagement = 2,
        [Description("Ownership Review")]
        PolicyOwnership = 3,
        [Description("Guest Users Expiration")]
        PolicyExternalUsersExpiration = 4,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Access Review")] AccessReview = PermissionOverview,
        /// <summary>
        /// PermissionOverview alone has four aliases, all equal to 1; Enum.Parse of any of them
        /// yields 1.
        /// </summary>
        [Description("Access Review")] PermissionReview = PermissionOverview,
        [Description("Access Review")] PermissionsReview = PermissionOverview,
        [Description("Access Review")] Tasks = PermissionOverview,
        [Description("Lifecycle Management")] InactiveContent = LifecycleManagement,
        [Description("Lifecycle Management")] OldSite = LifecycleManagement,
        [Description("Ownership Review")] AttestationReview = PolicyOwnership,
        [Description("Guest Users Expiration")] BulkResourceAssignment = PolicyExternalUsersExpiration
    }
}

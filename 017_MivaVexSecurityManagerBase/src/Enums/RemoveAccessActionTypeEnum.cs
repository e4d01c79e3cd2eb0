/*
 * Numbers ten access-removal actions from 0 to 9, followed by further names for the same values.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    [TypeScript]
    public enum RemoveAccessActionTypeEnum
    {
        /// <summary>
        /// RemovedFromAdministrators is 0, so a value that was never assigned reads as this action.
        /// </summary>
        RemovedFromAdministrators = 0,
        RemovedFromSharePointGroup = 1,
        RemoveDirectlyAssignedPermissions = 2,
        RemovedFromUnifiedGroupOwners = 3,
        RemovedFromUnifiedGroupMembers = 4,
        RemoveUserFromFlexibleLink = 5,
        RemoveCompanyWideLink = 6,
        RemoveAnonymousLink = 7,
        /// <summary>
        /// EnsureUser (8) is the one member that no extra name maps to.
        /// </summary>
        EnsureUser = 8,
        RemovedUserFromSite = 9,

        // Names other parts use for the members above: each stands for the same value.
        ManageTenant_SPO_Site = RemovedUserFromSite,
        /// <summary>
        /// SiteCollectionRemoved and ManageTenant_SPO_Site both equal RemovedUserFromSite (9).
        /// </summary>
        SiteCollectionRemoved = RemovedUserFromSite,
        OrganisationLinkDeleted = RemoveCompanyWideLink,
        PublicLinkDeleted = RemoveAnonymousLink,
        RemovedDirectPermissions = RemoveDirectlyAssignedPermissions,
        RemovedFromMembersGroup = RemovedFromUnifiedGroupMembers,
        RemovedFromOwnersGroup = RemovedFromUnifiedGroupOwners,
        RemovedFromSharingLink = RemoveUserFromFlexibleLink,
        RemovedFromSiteAdmin = RemovedFromAdministrators,
        RemovedFromSiteGroup = RemovedFromSharePointGroup
    }
}

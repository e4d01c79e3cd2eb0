/*
 * Kinds of artificial group, numbered 0 to 11; some carry display text in a Description attribute.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum ArtificialGroupTypeEnum
    {
        [Description("Site Admins")] SiteAdministrators = 0,
        [Description("Sharing Link")] SharingLinks = 1,
        /// <summary>
        /// Special has no Description, and neither does its alias Everyone below.
        /// </summary>
        Special = 2,
        [Description("Group Members")] CustomGroupMembers = 3,
        [Description("Group Owners")] CustomGroupOwners = 4,
        SameAsParent = 5,
        ExpandableSameAsParentGroup = 6,
        AnonymousAccessLink = 7,
        ExternalShareLink = 8,
        PermissionsSummary = 9,
        NeedsProcess = 10,
        NeedsToManageSharingLink = 11,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Group Members")] AadGroupMember = CustomGroupMembers,
        /// <summary>
        /// AadGroupMember and GroupMembers both resolve to 3 and repeat its Description, so text
        /// looked up through either name matches CustomGroupMembers.
        /// </summary>
        [Description("Group Members")] GroupMembers = CustomGroupMembers,
        /// <summary>
        /// AadGroupOwner and GroupOwners both resolve to 4, CustomGroupOwners.
        /// </summary>
        [Description("Group Owners")] AadGroupOwner = CustomGroupOwners,
        [Description("Group Owners")] GroupOwners = CustomGroupOwners,
        [Description("Site Admins")] SiteAdmins = SiteAdministrators,
        [Description("Sharing Link")] SharingLink = SharingLinks,
        Everyone = Special
    }
}

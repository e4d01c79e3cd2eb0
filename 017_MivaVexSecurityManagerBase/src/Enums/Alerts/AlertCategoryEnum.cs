/*
 * Lists the nine alert categories with fixed numbers 1 to 9, each paired through its Description
 * attribute with the label shown for it.
 */
namespace MivaVex.SecurityManager.Base.Enums.Alerts
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    [TypeScript]
    public enum AlertCategoryEnum
    {
        /// <summary>
        /// No member is 0, so an unset field of this type (default 0) matches no category and its
        /// ToString gives just "0".
        /// </summary>
        [Description("Sharing Activities")]
        SharingActivities = 1,
        [Description("Site Administration activities")]
        SiteAdministrationActivities = 2,
        [Description("File & Folder Activities")]
        FileAndFolderActivities = 3,
        [Description("Microsoft Teams & Groups Membership Changes")]
        GroupAndTeamMembershipChanges = 4,
        [Description("Microsoft Teams Activities")]
        TeamsActivities = 5,
        [Description("External Collaboration")]
        ExternalCollaboration = 6,
        [Description("User Activities")]
        UserActivities = 7,
        [Description("User & Role Administration Activities")]
        UserAndRoleAdministrationActivities = 8,
        [Description("SharePoint List Activities")]
        SharePointListActivities = 9,
    }
}

/*
 * Numbers the kinds of progress job from 1 to 69 and gives most of them a label in a Description
 * attribute. Further names after the main list stand for the same numbers, each carrying the label
 * of the member it equals, so the label does not depend on which name ToString returns for a
 * shared value. The numbers are explicit and are not bits, so a value names a single job kind.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
    using System.ComponentModel;

    [TypeScript]
    public enum ProgressJobTypeEnum
    {
        /// <summary>
        /// Snapshot is 1 and no member is 0, so a default value names no job kind.
        /// </summary>
        [Description("Snapshot")]
        Snapshot = 1,

        /// <summary>
        /// Snapshot and audit log collecting (1 and 2) have data retention jobs of their own at 10
        /// and 11.
        /// </summary>
        [Description("Audit Log Collecting")]
        AuditLogCollecting = 2,

        [Description("Remove from Microsoft 365 Group")]
        RemoveUserFromUnifiedGroup = 3,

        [Description("Copy Permissions")]
        CopyPermissions = 4,

        /// <summary>
        /// The label "Remove Access" is shared by RemovePermissions (5), RemoveUserFromSite (8) and
        /// RemoveUserFromSpecificSharingLink (21), so the text alone cannot tell these three jobs
        /// apart; compare numbers, not labels.
        /// </summary>
        [Description("Remove Access")]
        RemovePermissions = 5,

        [Description("Copy Unified Group Membership")]
        CopyUnifiedGroupsMemberships = 6,

        [Description("Restore Permission")]
        RestorePermissions = 7,

        [Description("Remove Access")]
        RemoveUserFromSite = 8,

        [Description("Transfer Permission")]
        TransferPermissions = 9,

        [Description("Snapshot Data Retention")]
        SnapshotDataRetention = 10,

        [Description("Audit Log Data Retention")]
        AuditLogDataRetention = 11,

        /// <summary>
        /// Export (12) is a single job kind; the export kinds from 63 to 69 are separate values
        /// with no label.
        /// </summary>
        [Description("Exporting Report")]
        Export = 12,

        /// <summary>
        /// For 13 and 14 the labels speak of stopping inheritance and deleting unique permissions,
        /// while the names speak of breaking and restoring it; both describe the same two values.
        /// </summary>
        [Description("Stop Inheriting Permissions")]
        BreakPermissionInheritance = 13,

        [Description("Delete Unique Permissions")]
        RestorePermissionInheritance = 14,

        [Description("Edit Permissions")]
        EditPermissions = 15,

        /// <summary>
        /// Promote to owner is 16 and change to member is 17; ChangeOwners at 31 is a separate job.
        /// </summary>
        [Description("Promote to Owner")]
        PromoteUserToGroupOwner = 16,

        [Description("Change to Member")]
        ChangeToMember = 17,

        [Description("Stop Sharing")]
        StopSharing = 18,

        [Description("Remove Sharing Link")]
        RemoveSharingLinks = 19,

        [Description("Add Members/Owners")]
        AddMembers = 20,

        [Description("Remove Access")]
        RemoveUserFromSpecificSharingLink = 21,

        [Description("Delete SharePoint Group")]
        DeleteSharePointGroup = 22,

        [Description("Remove from SharePoint Group")]
        RemoveFromSharePointGroup = 23,

        [Description("Remove User")]
        RemoveUser = 24,

        [Description("Remove Users from MivaVex Point Role")]
        RemoveAccessFromPointRole = 25,

        [Description("Assign Users to MivaVex Point Role")]
        AssignUsersToPointRole = 26,

        [Description("Add Site Admins")]
        AddAdministrators = 27,

        [Description("Remove Site Admins")]
        RemoveAdministrators = 28,

        [Description("Change Admins")]
        ChangeAdministrators = 29,

        [Description("Grant Access")]
        GrantAccess = 30,

        [Description("Change Owners")]
        ChangeOwners = 31,

        [Description("Send manual Access Review reminder")]
        SendManualEmailReminder = 32,

        [Description("Keep Until")]
        KeepSiteUntil = 33,

        /// <summary>
        /// Site lifecycle jobs take 33 to 36: keep, delete, archive and restore.
        /// </summary>
        [Description("Delete")]
        DeleteSite = 34,

        [Description("Archive")]
        ArchiveSite = 35,

        [Description("Restore")]
        RestoreSite = 36,

        /// <summary>
        /// Blocking and unblocking sign-in are 37 and 38, also named SetBlockUserSignIn and
        /// SetAllowUserSignIn.
        /// </summary>
        [Description("Block User Sign-In")]
        BlockUserSignIn = 37,

        [Description("Unblock User Sign-In")]
        UnblockUserSignIn = 38,

        [Description("Remove from Group")]
        RemoveUserFromAadGroup = 39,

        [Description("Change Sharing Settings")]
        ChangeSharingSettings = 40,

        [Description("Complete Access Review")]
        CompletePermissionsReview = 41,

        /// <summary>
        /// Subscription and scheduled report jobs take 42 to 46.
        /// </summary>
        [Description("Start Subscription")]
        StartSubscription = 42,

        [Description("Pause Subscription")]
        PauseSubscription = 43,

        [Description("Delete Scheduled Report")]
        DeleteScheduledReportOrSubscription = 44,

        [Description("Send Subscription Now")]
        SendSubscriptionNow = 45,

        [Description("Edit Subscription")]
        EditSubscription = 46,

        /// <summary>
        /// Access review policy jobs take 47 to 51, and enabling or disabling a reviewer follows at
        /// 52 and 53.
        /// </summary>
        [Description("Create Policy")]
        CreatePermissionsReviewPolicy = 47,

        [Description("Edit Policy")]
        EditPermissionsReviewPolicy = 48,

        [Description("Delete Policy")]
        DeletePermissionsReviewPolicy = 49,

        [Description("Disable Policy")]
        DisablePermissionsReviewPolicy = 50,

        [Description("Enable Policy")]
        EnablePermissionsReviewPolicy = 51,

        [Description("Disable User as Reviewer")]
        DisableUserAsReviewerOnSite = 52,

        [Description("Enable User as Reviewer")]
        EnableUserAsReviewerOnSite = 53,

        /// <summary>
        /// The numbering skips 54 and 55, so casting either gives an unnamed value that ToString
        /// prints as a number.
        /// </summary>
        [Description("Add Users to SharePoint Group")]
        AddUsersToSharePointGroup = 56,

        [Description("Delete User")]
        DeleteUser = 57,

        [Description("Restore User")]
        RestoreUser = 58,

        [Description("Remove Licenses")]
        RemoveLicenses = 59,

        [Description("Apply Policy")]
        ApplyPolicyOnSite = 60,
        /// <summary>
        /// Members from 61 to 69 have no Description, unlike those from 1 to 60.
        /// </summary>
        ScheduledAction = 61,
        DatabaseDiagram = 62,
        RoleHierarchyExport = 63,
        PermissionsExport = 64,
        PermissionsReportExport = 65,
        SensitiveFilePermissionsReportExport = 66,
        SensitivePermissionReportExport = 67,
        RoleBasedAccessExport = 68,
        PermissionUniqueCountReportExport = 69,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Add Site Admins")] AddAdmins = AddAdministrators,
        [Description("Remove Site Admins")] RemoveAdmins = RemoveAdministrators,
        [Description("Change Admins")] ChangeSiteAdministrators = ChangeAdministrators,
        /// <summary>
        /// Several names can point at one job: AddMembers (20) is also AddMembersToOwnersGroup,
        /// UpdateSecurityGroupMembers and UnifiedGroupAddMember, and Enum.Parse of any of them
        /// returns 20.
        /// </summary>
        [Description("Add Members/Owners")] AddMembersToOwnersGroup = AddMembers,
        [Description("Change to Member")] ChangeOwnerMemberAsMember = ChangeToMember,
        [Description("Promote to Owner")] PromoteMemberToOwner = PromoteUserToGroupOwner,
        [Description("Assign Users to MivaVex Point Role")] AssignUsersToRole = AssignUsersToPointRole,
        [Description("Remove Users from MivaVex Point Role")] RemoveAccessFromPoint = RemoveAccessFromPointRole,
        [Description("Stop Inheriting Permissions")] BreakRolesInheritance = BreakPermissionInheritance,
        [Description("Delete Unique Permissions")] RestoreRolesInheritance = RestorePermissionInheritance,
        [Description("Stop Sharing")] StopSharingObject = StopSharing,
        [Description("Change Sharing Settings")] ChangeDefaultSharingSettings = ChangeSharingSettings,
        /// <summary>
        /// CopyPermisions equals CopyPermissions (4) and shares its label.
        /// </summary>
        [Description("Copy Permissions")] CopyPermisions = CopyPermissions,
        /// <summary>
        /// ChangeToMember (17) has three further names: ChangeOwnerMemberAsMember above, this one
        /// and UnifiedGroupMakeMember.
        /// </summary>
        [Description("Change to Member")] DemoteToSecurityGroupMember = ChangeToMember,
        [Description("Promote to Owner")] PromoteOwnersToAADGroup = PromoteUserToGroupOwner,
        [Description("Remove from Microsoft 365 Group")] RemoveOffice365GroupMember = RemoveUserFromUnifiedGroup,
        [Description("Add Members/Owners")] UpdateSecurityGroupMembers = AddMembers,
        [Description("Edit Permissions")] ManagePrincipalPermissions = EditPermissions,
        [Description("Remove from SharePoint Group")] RemoveFromSPGroup = RemoveFromSharePointGroup,
        [Description("Delete SharePoint Group")] RemoveSharePointGroup = DeleteSharePointGroup,
        [Description("Remove Sharing Link")] RemoveSharingLink = RemoveSharingLinks,
        /// <summary>
        /// Each "Remove Access" alias equals only its own target: RemovePrincipalFromReleatedObject
        /// is 5, while RemoveUserFromSiteAndSites and RemoveUsersFromSite are 8.
        /// </summary>
        [Description("Remove Access")] RemovePrincipalFromReleatedObject = RemovePermissions,
        [Description("Remove Access")] RemoveUserFromSiteAndSites = RemoveUserFromSite,
        [Description("Remove Access")] RemoveUsersFromSite = RemoveUserFromSite,
        [Description("Unblock User Sign-In")] SetAllowUserSignIn = UnblockUserSignIn,
        [Description("Block User Sign-In")] SetBlockUserSignIn = BlockUserSignIn,
        [Description("Archive")] SiteArchive = ArchiveSite,
        [Description("Delete")] SiteDelete = DeleteSite,
        [Description("Delete User")] UserDelete = DeleteUser,
        [Description("Add Members/Owners")] UnifiedGroupAddMember = AddMembers,
        [Description("Change Owners")] UnifiedGroupChangeOwners = ChangeOwners,
        [Description("Change to Member")] UnifiedGroupMakeMember = ChangeToMember,
        [Description("Promote to Owner")] UnifiedGroupPromoteToGroupOwner = PromoteUserToGroupOwner,
        [Description("Remove from Microsoft 365 Group")] UnifiedGroupRemoveMember = RemoveUserFromUnifiedGroup,
        [Description("Apply Policy")] UpdatePolicyEnforcement = ApplyPolicyOnSite,
        /// <summary>
        /// ReportExport equals Export (12), not one of the export kinds from 63 to 69.
        /// </summary>
        [Description("Exporting Report")] ReportExport = Export
    }
}

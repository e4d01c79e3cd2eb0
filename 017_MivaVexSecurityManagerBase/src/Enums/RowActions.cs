/*
 * Fixed set of lower-case, hyphen-separated string identifiers, one per static member. They cover
 * permission and group changes, site lifecycle, scheduled reports, review policies, alerts,
 * activity reports, licenses, policies and templates. Several come in pairs: a plain value and a
 * single-select value that is the same string with -single-select appended. Matches against them
 * are plain string comparisons, so case and spelling must agree exactly. Where a member's name and
 * its string differ in wording, search for the string itself when tracing a use.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    public static class RowActions
    {
        /// <summary>
        /// Expression-bodied, so every read returns the same literal and nothing can reassign it.
        /// </summary>
        public static string EditPermissions => "edit-permissions";

        public static string RemoveAccess => "remove-access";
        public static string GrantAccess => "grant-access";
        public static string AddToSharePointGroup => "add-to-sharepoint-group";
        public static string DeletePrincipal => "delete-principal";

        public static string RemoveUserFromMultipleSites => "remove-user-from-multiple-sites";

        public static string AddMembersToGroup => "add-members-to-group";
        public static string AddMembersToSecurityGroup => "add-members-to-security-group";
        public static string AddAdministrators => "add-administrators";
        public static string RemoveAdministrators => "remove-administrators";
        /// <summary>
        /// The string shortens SharePoint to sp. Its single-select partner further down appends
        /// -single-select to this same shortened form.
        /// </summary>
        public static string RemoveUsersFromSharePointGroup => "remove-users-from-sp-group";
        public static string RemoveUsersFromO365Group => "remove-users-from-o365-group";
        /// <summary>
        /// The only value here with upper-case letters, so a case-sensitive match needs AAD in
        /// capitals.
        /// </summary>
        public static string RemoveUsersFromAadGroup => "remove-users-from-AAD-group";
        public static string RemoveUserFromMultipleO365Groups => "remove-user-from-multiple-o365-groups";
        public static string CloneTeam => "clone-team";
        public static string DeleteTeam => "delete-team";
        public static string StopSharing => "stop-sharing";
        public static string RemoveSharingLink => "remove-sharing-link";
        public static string RemoveUserFromSpecificSharingLink => "remove-user-from-specific-sharing-link";
        /// <summary>
        /// Single-select partners of RemoveUserFromSpecificSharingLink and RemoveSharingLink, each
        /// the same string with -single-select appended.
        /// </summary>
        public static string RemoveUserFromSpecificSharingLinkSingleSelect = "remove-user-from-specific-sharing-link-single-select";
        public static string RemoveSharingLinkSingleSelect = "remove-sharing-link-single-select";
        public static string ManageOwners => "manage-owners";
        public static string ChangeAdministrators => "change-administrators";
        /// <summary>
        /// The member says Clean but the string is remove-orphaned-users.
        /// </summary>
        public static string CleanOrphanedUsers => "remove-orphaned-users";
        public static string BreakInheritance => "break-inheritance";
        public static string RestoreInheritance => "restore-inheritance";
        public static string ManageMembers => "manage-members";
        public static string DeleteSharePointGroup => "delete-sharepoint-group";
        public static string RestoreDeletedGroup => "restore-deleted-group";
        public static string PromoteToOwner => "promote-to-owner";
        public static string ChangeToMember => "change-to-member";
        public static string PromoteToSecurityGroupOwner => "promote-to-security-group-owner";
        public static string ChangeToSecurityGroupMember => "change-to-security-group-member";
        public static string AddToGroup => "add-to-group";
        public static string RemoveMembers => "remove-members";
        public static string RemoveAccessFromPoint => "remove-access-from-point";
        public static string ReviewSingleSitePermissions => "review-single-site-permissions";
        public static string ChangeOwners => "change-owners";
        public static string ArchiveSite => "archive-site";
        public static string KeepSite => "keep-site";
        public static string DeleteSite => "delete-site";
        public static string RestoreArchivedSite => "restore-archived-site";
        public static string RestoreDeletedSite => "restore-deleted-site";
        public static string CreateManualPermissionsReview => "create-manual-permissions-review";
        /// <summary>
        /// The string leaves out the ForSite wording of the member name.
        /// </summary>
        public static string GoToLatestPermissionsReviewForSite => "go-to-latest-permissions-review";
        public static string LifecycleManagementDetailsPlaceholder => "lifecycle-management-details-placeholder";
        public static string CreateManualInactiveContentReview => "create-manual-inactive-content-review";
        public static string BlockUserSignIn => "block-user-sign-in";
        public static string UnBlockUserSignIn => "unblock-user-sign-in";
        public static string CopyUserPermissions => "copy-user-permissions";
        public static string ChangeSharingSettings => "change-sharing-settings";
        public static string ChangeSharingSettingsOneDrive => "change-sharing-settings-one-drive";
        /// <summary>
        /// Scheduled report entries share the scheduled-reports- prefix, and the delete entry names
        /// both reports and subscriptions.
        /// </summary>
        public static string ScheduledReportsSendNow => "scheduled-reports-send-now";
        public static string ScheduledReportsEditSubscription => "scheduled-reports-edit-subscription";
        public static string ScheduledReportsPauseSubscription => "scheduled-reports-pause-subscription";
        public static string ScheduledReportsStartSubscription => "scheduled-reports-start-subscription";
        public static string ScheduledReportsAndSubscriptionsDelete => "scheduled-reports-and-subscriptions-delete";
        public static string ScheduledReportsPreviewReport => "scheduled-reports-preview-report";
        /// <summary>
        /// Single-select partners of earlier multi-row entries, each value appending
        /// -single-select: for example, edit-permissions becomes edit-permissions-single-select.
        /// </summary>
        public static string RemoveUsersFromSharePointGroupSingleSelect => "remove-users-from-sp-group-single-select";
        public static string EditPermissionsSingleSelect => "edit-permissions-single-select";
        public static string RemoveUsersFromO365GroupSingleSelect => "remove-users-from-o365-group-single-select";
        public static string RemoveAccessSingleSelect => "remove-access-single-select";
        public static string RemoveUserFromSite => "remove-user-from-site";

        public static string GroupAccessReport => "group-access-report";
        /// <summary>
        /// Review policy entries follow a verb-permissions-review-policy form, and the apply and
        /// remove entries add -on-site.
        /// </summary>
        public static string EditPermissionsReviewPolicy => "edit-permissions-review-policy";

        public static string DeletePermissionsReviewPolicy => "delete-permissions-review-policy";

        public static string EnablePermissionsReviewPolicy => "enable-permissions-review-policy";

        public static string DisablePermissionsReviewPolicy => "disable-permissions-review-policy";

        public static string ApplyPermissionsReviewPolicyOnSite => "apply-permissions-review-policy-on-site";

        public static string RemovePermissionsReviewPolicyOnSite => "remove-permissions-review-policy-on-site";

        /// <summary>
        /// Both reviewer strings end in -on-site, which their member names do not.
        /// </summary>
        public static string EnableUserAsReviewer => "enable-user-as-reviewer-on-site";

        public static string DisableUserAsReviewer => "disable-user-as-reviewer-on-site";

        public static string DeleteUser => "delete-user";

        public static string RestoreUser => "restore-user";

        /// <summary>
        /// The string drops the Specific wording: configure-object-alerts.
        /// </summary>
        public static string ConfigureSpecificObjectAlerts => "configure-object-alerts";

        public static string DisableAlert => "disable-alert";

        public static string EditAlert => "edit-alert";

        public static string ResolveAlert => "resolve-alert";

        public static string ViewAlertHistoryDetails => "view-alert-history-details";

        public static string PermissionsMatrix => "permissions-matrix";
        /// <summary>
        /// Unlike the other single-select values, this one ends in -single, not -single-select.
        /// </summary>
        public static string PermissionsMatrixSingleSelect => "permissions-matrix-single";

        public static string ExternallySharedContent => "externally-shared-content";

        public static string UniquePermissions => "unique-permissions";

        public static string GroupMembers => "group-members";

        public static string OneDriveReport => "onedrive-report";

        public static string UserAccess =>  "user-access";

        public static string SharingLinks => "sharing-links";

        /// <summary>
        /// The string keeps only governance-view-site-details.
        /// </summary>
        public static string PermissionsReviewGovernanceViewSiteReviewDetails => "governance-view-site-details";

        public static string AuditLogs => "audit-logs";

        public static string SitePermissionsActivities => "site-permissions-activities";

        public static string FileAndPageActivities => "file-and-page-activities";

        public static string UserActivity => "user-activity";

        /// <summary>
        /// Single-select partners of the three activity entries above, each the same string with
        /// -single-select appended.
        /// </summary>
        public static string SitePermissionsActivitiesSingleSelect => "site-permissions-activities-single-select";

        public static string FileAndPageActivitiesSingleSelect => "file-and-page-activities-single-select";

        public static string UserActivitySingleSelect => "user-activity-single-select";

        public static string GroupActivity => "group-activity";

        public static string MemberActivity => "member-activity";

        public static string InactiveLicensesReport => "inactive-licenses-report";
        public static string RemoveAssignedLicensesOnUser => "remove-assigned-licenses-on-user";

        public static string ApplyPolicy => "apply-policy";
        public static string EditPolicy => "edit-policy";
        public static string DeletePolicy => "delete-policy";

        public static string GovernanceTaskDetails => "governance-task-details";

        /// <summary>
        /// Template and approval policy entries use edit- and delete- prefixes, like the policy
        /// entries above.
        /// </summary>
        public static string EditProvisioningTemplate => "edit-provisioning-template";
        
        public static string DeleteProvisioningTemplate => "delete-provisioning-template";
        
        public static string EditApprovalPolicy => "edit-approval-policy";
        
        public static string DeleteApprovalPolicy => "delete-approval-policy";
    }
}

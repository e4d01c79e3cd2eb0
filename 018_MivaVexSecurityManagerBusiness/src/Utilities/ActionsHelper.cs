/*
 * Maps a grid or tree row, and the report it belongs to, to the list of row-action identifiers
 * from RowActions that the row offers. The public GetActions overloads switch on ReportTypeEnum
 * and cast the row to the view model that report uses. They then hand it to a private selector
 * that tests flags such as root web, unique permissions, site type, principal type or status.
 * Selectors pick one of the static lists declared at the top, or build a new list by copying such
 * lists and adding more. There is no state between calls apart from the externally-shared-content
 * field, which each call to its selector overwrites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.Enums.AutomatedWorkflows;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.ScheduledReports;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Enums.UserActions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Reports.FormatterContracts;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Alerts;
using MivaVex.SecurityManager.Business.Models.GridViewModels.AutomatedWorkflows;
using MivaVex.SecurityManager.Business.Models.GridViewModels.LifecycleManagement;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks.Policies;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.ManageAccess;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Business.Utilities.Extensions;

namespace MivaVex.SecurityManager.Business.Utilities
{
    /// <summary>
    /// Many branches return the shared static list instances themselves, not copies, so a caller
    /// that adds to or removes from a returned list changes what every later call returns for that
    /// kind of row.
    /// </summary>
    public static class ActionsHelper
    {
        /// <summary>
        /// Shared result for rows with no actions, null rows and unhandled report types; it must
        /// stay empty because many branches hand out this same instance.
        /// </summary>
        private static readonly List<string> _emptyAction = new List<string>();

        /// <summary>
        /// Actions for a site's root web in the content reports; several lists below start as
        /// copies of it, so a change here also changes those lists.
        /// </summary>
        private static readonly List<string> _rootWebSpoNodeActions = new List<string>()
        {
            RowActions.PermissionsMatrix,
            RowActions.ExternallySharedContent,
            RowActions.SitePermissionsActivities,
            RowActions.FileAndPageActivities
        };

        /// <summary>
        /// Static fields are initialised in textual order, so a list that copies another must be
        /// declared after it; moved above its base, it would be built from null and the List
        /// constructor would throw during type initialisation. Here the four root web actions plus
        /// RestoreInheritance give five entries.
        /// </summary>
        private static readonly List<string> _uniqueSpoNodeActions = new List<string>(_rootWebSpoNodeActions)
        { RowActions.RestoreInheritance };

        /// <summary>
        /// OneDrive objects with unique permissions get StopSharing in place of RestoreInheritance.
        /// </summary>
        private static readonly List<string> _uniqueOneDriveSpoNodeActions = new List<string>(_rootWebSpoNodeActions)
        { RowActions.StopSharing };

        /// <summary>
        /// Objects that still inherit permissions offer BreakInheritance on top of the root web
        /// actions.
        /// </summary>
        private static readonly List<string> _nonUniqueSpoNodeActions = new List<string>(_rootWebSpoNodeActions)
        { RowActions.BreakInheritance };

        private static readonly List<string> _deleteSharePointGroupAction = new List<string>()
        { RowActions.DeleteSharePointGroup };

        private static readonly List<string> _removeSharingLinkAction = new List<string>()
        { RowActions.RemoveSharingLink };

        private static readonly List<string> _removePrincipalFromSpecificLinkAction = new List<string>()
        { RowActions.RemoveUserFromSpecificSharingLink };

        /// <summary>
        /// Used for an AAD security group shown directly on an object with unique permissions,
        /// unless its name is in the set passed to getPrincipalNodesActions.
        /// </summary>
        private static readonly List<string> _securityGroupOnUniqueObjectActions = new List<string>()
        {
            RowActions.EditPermissions,
            RowActions.RemoveAccess,
            RowActions.AddMembersToSecurityGroup
        };

        /// <summary>
        /// Edit and remove for a principal granted directly on a uniquely secured object; security
        /// groups whose name is in the passed set fall back to this shorter list.
        /// </summary>
        private static readonly List<string> _principalOnUniqueObjectActions = new List<string>()
        {
            RowActions.EditPermissions,
            RowActions.RemoveAccess,
        };

        /// <summary>
        /// Actions for an AAD security group listed as a member of a SharePoint group whose
        /// ArtificialGroupType is not NeedsProcess.
        /// </summary>
        private static readonly List<string> _securityGroupInsideSpGroupActions = new List<string>()
        {
            RowActions.RemoveUsersFromSharePointGroup,
            RowActions.AddMembersToSecurityGroup
        };

        private static readonly List<string> _principalInsideSpGroupActions = new List<string>()
        {
            RowActions.RemoveUsersFromSharePointGroup
        };

        /// <summary>
        /// The single-select user activity action that most user rows start from; the lists below
        /// concatenate it with further actions.
        /// </summary>
        private static readonly List<string> _commonUserActions = new List<string>()
        {
            RowActions.UserActivitySingleSelect
        };

        /// <summary>
        /// Concat keeps order, so this is UserActivitySingleSelect followed by EditPermissions and
        /// RemoveAccess.
        /// </summary>
        private static readonly List<string> _userOnUniqueObjectActions = new List<string>(_commonUserActions.Concat(_principalOnUniqueObjectActions));

        private static readonly List<string> _userInsideSpGroupActions = new List<string>(_commonUserActions.Concat(_principalInsideSpGroupActions));

        /// <summary>
        /// Built from the common user action plus RemoveUsersFromO365Group, for users under a group
        /// whose principal type satisfies IsAadGroupWithConnectedSiteType.
        /// </summary>
        private static readonly List<string> _userInsideO365GroupActions = new List<string>(_commonUserActions.Concat(
            new List<string>
            {
                RowActions.RemoveUsersFromO365Group
            }));

        private static readonly List<string> _userInsideAadGroupActions = new List<string>(_commonUserActions.Concat(
            new List<string>
            {
                RowActions.RemoveUsersFromAadGroup
            }));

        /// <summary>
        /// Three entries: UserActivitySingleSelect, RemoveUsersFromAadGroup and
        /// PromoteToSecurityGroupOwner.
        /// </summary>
        private static readonly List<string> _aadGroupMemberActions = new List<string>(_userInsideAadGroupActions.Concat(
            new List<string>
            {
                RowActions.PromoteToSecurityGroupOwner
            }));

        /// <summary>
        /// Owners get ChangeToSecurityGroupMember where members get PromoteToSecurityGroupOwner;
        /// the first two entries match the member list.
        /// </summary>
        private static readonly List<string> _aadGroupOwnerActions = new List<string>(_userInsideAadGroupActions.Concat(
            new List<string>
            {
                RowActions.ChangeToSecurityGroupMember
            }));

        /// <summary>
        /// Offered for security group rows in the group access report when the name is not in the
        /// special groups set.
        /// </summary>
        private static readonly List<string> _commonSecurityGroupActions = new List<string>()
        {
            RowActions.AddMembersToSecurityGroup
        };

        /// <summary>
        /// A SharePoint group on a uniquely secured object can be edited, removed, deleted or added
        /// to; without unique permissions only DeleteSharePointGroup is offered.
        /// </summary>
        private static readonly List<string> _spGroupOnUniqueObjectActions = new List<string>()
        {
            RowActions.EditPermissions,
            RowActions.RemoveAccess,
            RowActions.DeleteSharePointGroup,
            RowActions.AddToSharePointGroup
        };

        /// <summary>
        /// Returned by both site administrator helpers when a row or its parent is flagged
        /// NeedsProcess.
        /// </summary>
        private static readonly List<string> _siteAdministratorsActions = new List<string>()
        { RowActions.ChangeAdministrators };

        /// <summary>
        /// Single-select variants, used on site collection rows in the sharing links report.
        /// </summary>
        private static readonly List<string> _sharingLinksReportSiteCollectionActions = new List<string>()
        {
            RowActions.PermissionsMatrixSingleSelect,
            RowActions.SitePermissionsActivitiesSingleSelect,
            RowActions.FileAndPageActivitiesSingleSelect
        };

        /// <summary>
        /// SharePoint object rows add RemoveSharingLink to the site collection list.
        /// </summary>
        private static readonly List<string> _sharingLinksReportSpObjectActions = new List<string>(_sharingLinksReportSiteCollectionActions)
        { RowActions.RemoveSharingLink };

        /// <summary>
        /// The base for every hierarchy list below; a non-unique OneDrive object and a public
        /// channel root web get only these two actions.
        /// </summary>
        private static readonly List<string> _hierarchyReportsCommonActions = new List<string>
        {
            RowActions.SitePermissionsActivitiesSingleSelect,
            RowActions.FileAndPageActivitiesSingleSelect
        };

        /// <summary>
        /// Non-OneDrive unique objects: the two activity actions plus RestoreInheritance and
        /// GrantAccess.
        /// </summary>
        private static readonly List<string> _hierarchyUniqueObjectActionCommands = new List<string>(_hierarchyReportsCommonActions)
        {
            RowActions.RestoreInheritance,
            RowActions.GrantAccess
        };

        private static readonly List<string> _hierarchyUniqueOneDriveObjectActionCommands = new List<string>(_hierarchyReportsCommonActions)
        { RowActions.StopSharing };

        private static readonly List<string> _hierarchyNonUniqueObjectActionCommands = new List<string>(_hierarchyReportsCommonActions)
        { RowActions.BreakInheritance };

        /// <summary>
        /// Root webs of sites whose type is exactly Classic; OneDrive root webs get
        /// ChangeAdministrators but not GrantAccess.
        /// </summary>
        private static readonly List<string> _hierarchyClassicSiteActionCommands = new List<string>(_hierarchyReportsCommonActions)
        {
            RowActions.ChangeAdministrators,
            RowActions.GrantAccess
        };

        private static readonly List<string> _hierarchyOneDriveSiteActionCommands = new List<string>(_hierarchyReportsCommonActions)
        { RowActions.ChangeAdministrators };

        /// <summary>
        /// Fallback for root webs whose site type is not OneDrive, Classic or PublicChannel.
        /// </summary>
        private static readonly List<string> _hierarchyGroupAndTeamActionCommands = new List<string>(_hierarchyReportsCommonActions)
        {
            RowActions.GrantAccess,
            RowActions.ChangeOwners
        };

        /// <summary>
        /// Report-only actions for a group overview row; deleted or archived groups get only these
        /// before the lifecycle actions are appended.
        /// </summary>
        private static readonly List<string> _groupOverviewReportActions = new List<string>()
        {
            RowActions.PermissionsMatrix,
            RowActions.UniquePermissions,
            RowActions.ExternallySharedContent,
            RowActions.GroupMembers,
            RowActions.SitePermissionsActivities,
            RowActions.FileAndPageActivities
        };

        /// <summary>
        /// Groups that are not deleted or archived also get management actions: ten entries before
        /// lifecycle actions.
        /// </summary>
        private static readonly List<string> _groupOverviewManageActions = new List<string>(_groupOverviewReportActions)
        {
            RowActions.AddMembersToGroup,
            RowActions.RemoveMembers,
            RowActions.ChangeOwners,
            RowActions.ConfigureSpecificObjectAlerts
        };

        /// <summary>
        /// Shared base for user rows in the group memberships reports; members and owners each add
        /// one action to it.
        /// </summary>
        private static readonly List<string> _groupMembershipsCommonActions = new List<string>()
        {
            RowActions.RemoveUsersFromO365Group,
            RowActions.UserActivity
        };

        private static readonly List<string> _groupMembershipsMemberActions = new List<string>(_groupMembershipsCommonActions)
        {
            RowActions.PromoteToOwner
        };

        private static readonly List<string> _groupMembershipsOwnerActions = new List<string>(_groupMembershipsCommonActions)
        {
            RowActions.ChangeToMember
        };

        /// <summary>
        /// Actions for rows whose EntityType is Group in the group memberships groups report.
        /// </summary>
        private static readonly List<string> _groupMembershipsGroupActions = new List<string>()
        {
            RowActions.ChangeOwners,
            RowActions.AddMembersToGroup
        };

        /// <summary>
        /// Root web actions in the group access report and the base that
        /// getRootWebUserAccessReportActions copies before appending the access-specific action.
        /// </summary>
        public static readonly List<string> _userAccessRootWebActions = new List<string>()
        {
            RowActions.PermissionsMatrix,
            RowActions.ExternallySharedContent,
            RowActions.UniquePermissions,
            RowActions.UserActivity,
            RowActions.RemoveUserFromMultipleSites
        };

        /// <summary>
        /// Returned only by getUserDetailsReportActions when its flag is false.
        /// </summary>
        private static readonly List<string> _userAccessSiteCollectionActions = new List<string>()
        {
            RowActions.RemoveUserFromMultipleSites,
            RowActions.PermissionsMatrix,
            RowActions.UniquePermissions,
            RowActions.ExternallySharedContent,
            RowActions.UserActivitySingleSelect
        };

        /// <summary>
        /// Same actions as the site collection list with UserActivity in place of its single-select
        /// variant.
        /// </summary>
        private static readonly List<string> _userDetailsPermissionsActions = new List<string>()
        {
            RowActions.RemoveUserFromMultipleSites,
            RowActions.PermissionsMatrix,
            RowActions.UniquePermissions,
            RowActions.ExternallySharedContent,
            RowActions.UserActivity
        };

        /// <summary>
        /// User access overview rows that are not site collection overviews; the site collection
        /// variant adds RemoveUserFromMultipleSites.
        /// </summary>
        private static readonly List<string> _baseUserActions = new List<string>()
        {
            RowActions.UserAccess,
            RowActions.UserActivity,
            RowActions.ConfigureSpecificObjectAlerts
        };

        private static readonly List<string> _userAccessOverviewSiteCollectionActions = new List<string>(_baseUserActions)
        { RowActions.RemoveUserFromMultipleSites };

        /// <summary>
        /// Shared base for users' groups and teams rows that have a site type or are flat security
        /// groups.
        /// </summary>
        private static readonly List<string> _userGroupsAndTeamsCommonActions = new List<string>()
        {
            RowActions.RemoveUsersFromAadGroup,
            RowActions.PermissionsMatrix,
            RowActions.UserActivity
        };

        private static readonly List<string> _userGroupsAndTeamsMemberActions = new List<string>(_userGroupsAndTeamsCommonActions)
        {
            RowActions.PromoteToOwner
        };

        private static readonly List<string> _userGroupsAndTeamsOwnerActions = new List<string>(_userGroupsAndTeamsCommonActions)
        {
            RowActions.ChangeToMember
        };

        /// <summary>
        /// AAD groups without a site type (other than flat security groups) only allow removing the
        /// user.
        /// </summary>
        private static readonly List<string> _userGroupsAndTeamsAadGroupActions = new List<string>()
        {
            RowActions.RemoveUsersFromAadGroup
        };

        /// <summary>
        /// External users where the boolean passed in is false.
        /// </summary>
        private static readonly List<string> _externalUsersWithNoAccessActions = new List<string>()
        {
            RowActions.UserAccess,
            RowActions.UserActivity
        };

        /// <summary>
        /// Same as above plus RemoveUserFromMultipleSites, for rows whose boolean is true.
        /// </summary>
        private static readonly List<string> _externalUsersActions = new List<string>()
        {
            RowActions.RemoveUserFromMultipleSites,
            RowActions.UserAccess,
            RowActions.UserActivity
        };

        /// <summary>
        /// Unique permissions report: root webs and non-unique objects get just these three
        /// single-select actions.
        /// </summary>
        private static readonly List<string> _uniquePermissionsCommonActions = new List<string>()
        {
            RowActions.PermissionsMatrixSingleSelect,
            RowActions.SitePermissionsActivitiesSingleSelect,
            RowActions.FileAndPageActivitiesSingleSelect
        };

        /// <summary>
        /// Unique non-OneDrive objects add RestoreInheritance, unique OneDrive objects add
        /// StopSharing.
        /// </summary>
        private static readonly List<string> _uniqueObjectActions = new List<string>(_uniquePermissionsCommonActions)
        {
            RowActions.RestoreInheritance
        };

        private static readonly List<string> _uniqueOneDriveObjectActions = new List<string>(_uniquePermissionsCommonActions)
        {
            RowActions.StopSharing
        };

        private static readonly List<string> _orphanedUserActions = new List<string>()
        {
            RowActions.CleanOrphanedUsers
        };

        private static readonly List<string> _pointUsersActions = new List<string>()
        {
            RowActions.RemoveAccessFromPoint
        };

        /// <summary>
        /// Offered on permissions review single-site task details until the task status is Done.
        /// </summary>
        private static readonly List<string> _permissionsReviewOwnerTaskDetailsActions = new List<string>()
        {
            RowActions.ReviewSingleSitePermissions
        };

        /// <summary>
        /// Governance view of permissions reviews; tasks still in Created status also allow
        /// ReviewSingleSitePermissions.
        /// </summary>
        private static readonly List<string> _permissionsReviewGovernanceActions = new List<string>()
        {
            RowActions.PermissionsReviewGovernanceViewSiteReviewDetails
        };

        private static readonly List<string> _permissionsReviewGovernanceReviewPendingActions = new List<string>(_permissionsReviewGovernanceActions)
        {
            RowActions.ReviewSingleSitePermissions
        };

        private static readonly List<string> _permissionsReviewPreviewSiteActions = new List<string>()
        {
            RowActions.ChangeAdministrators
        };

        private static readonly List<string> _permissionsReviewPreviewGroupActions = new List<string>()
        {
            RowActions.ChangeOwners
        };

        private static readonly List<string> _orphanedGroupsActions = new List<string>()
        {
            RowActions.ChangeOwners
        };

        private static readonly List<string> _orphanedSitesActions = new List<string>()
        {
            RowActions.ChangeAdministrators
        };

        /// <summary>
        /// Privileged access rows on sites where IsClassicOrOneDrive holds change administrators;
        /// unified group sites change owners instead.
        /// </summary>
        private static readonly List<string> _usersWithPrivilegedAccessClassicAndOneDriveActions = new List<string>()
        {
            RowActions.ChangeAdministrators
        };

        private static readonly List<string> _usersWithPrivilegedAccessModernSiteActions = new List<string>()
        {
            RowActions.ChangeOwners
        };

        /// <summary>
        /// Keep, delete and archive choices shared by the inactive content resolved report lists,
        /// which add a change-admins or change-owners action.
        /// </summary>
        private static readonly List<string> _governanceInactiveContentUnresolvedCommonActions = new List<string>
        {
            RowActions.KeepSite,
            RowActions.DeleteSite,
            RowActions.ArchiveSite
        };

        private static readonly List<string> _governanceInactiveContentUnresolvedWithChangeAdminActions = new List<string>(_governanceInactiveContentUnresolvedCommonActions)
        { RowActions.ChangeAdministrators };

        private static readonly List<string> _governanceInactiveContentUnresolvedWithChangeOwnerActions = new List<string>(_governanceInactiveContentUnresolvedCommonActions)
        { RowActions.ChangeOwners };

        private static readonly List<string> _lifecycleManagementAdminActions = new List<string>
        {
            RowActions.ChangeAdministrators
        };

        private static readonly List<string> _lifecycleManagementOwnerActions = new List<string>
        {
            RowActions.ChangeOwners
        };

        /// <summary>
        /// History rows whose completed action was Archived can be restored or deleted; rows for
        /// Deleted can only be restored.
        /// </summary>
        private static readonly List<string> _governanceInactiveContentHistoryActionsForArchived = new List<string>
        {
            RowActions.RestoreArchivedSite,
            RowActions.DeleteSite
        };
        private static readonly List<string> _governanceInactiveContentHistoryActionsForDeleted = new List<string>
        {
            RowActions.RestoreDeletedSite
        };

        /// <summary>
        /// Scheduled report rows that are not subscriptions: preview and delete.
        /// </summary>
        private static readonly List<string> _scheduledReportActions = new List<string>()
        {
            RowActions.ScheduledReportsPreviewReport,
            RowActions.ScheduledReportsAndSubscriptionsDelete
        };

        /// <summary>
        /// Active subscriptions can be paused; the paused list below swaps that entry for
        /// ScheduledReportsStartSubscription, and both keep send, edit and delete.
        /// </summary>
        private static readonly List<string> _scheduledReportActiveSubscriptionActions = new List<string>()
        {
            RowActions.ScheduledReportsSendNow,
            RowActions.ScheduledReportsEditSubscription,
            RowActions.ScheduledReportsPauseSubscription,
            RowActions.ScheduledReportsAndSubscriptionsDelete
        };

        private static readonly List<string> _scheduledReportPausedSubscriptionActions = new List<string>()
        {
            RowActions.ScheduledReportsSendNow,
            RowActions.ScheduledReportsEditSubscription,
            RowActions.ScheduledReportsStartSubscription,
            RowActions.ScheduledReportsAndSubscriptionsDelete
        };

        /// <summary>
        /// Every alerts overview row gets these two actions regardless of its contents.
        /// </summary>
        private static readonly List<string> _alertOverviewReportActions = new List<string>()
        {
            RowActions.DisableAlert,
            RowActions.EditAlert
        };

        private static readonly List<string> _alertResolvedHistoryReportActions = new List<string>()
        {
            RowActions.ViewAlertHistoryDetails
        };

        /// <summary>
        /// Unresolved alert history rows can also be resolved, after the view-details action.
        /// </summary>
        private static readonly List<string> _alertUnresolvedHistoryReportActions = new List<string>(_alertResolvedHistoryReportActions)
        {
            RowActions.ResolveAlert
        };

        /// <summary>
        /// Access given through a specific sharing link; appended to the base list on root webs and
        /// used alone elsewhere.
        /// </summary>
        public static readonly List<string> _specificSharingLinkActions = new List<string>()
        {
            RowActions.RemoveUserFromSpecificSharingLinkSingleSelect
        };

        public static readonly List<string> _sharingLinkActions = new List<string>()
        {
            RowActions.RemoveSharingLinkSingleSelect
        };

        /// <summary>
        /// SharePoint group access off the root web allows removal and editing; on the root web
        /// only editing is added, since the base list already holds the other actions.
        /// </summary>
        public static readonly List<string> _sharePointGroupActions = new List<string>()
        {
            RowActions.RemoveUsersFromSharePointGroupSingleSelect,
            RowActions.EditPermissionsSingleSelect
        };

        public static readonly List<string> _sharePointGroupRootWebActions = new List<string>()
        {
            RowActions.EditPermissionsSingleSelect
        };

        public static readonly List<string> _securityGroupUserAccessReportActions = new List<string>()
        {
            RowActions.RemoveUsersFromAadGroup
        };

        /// <summary>
        /// Complete root web list for access given through a security group; it is returned as is,
        /// without the copy-and-append step used for other access types.
        /// </summary>
        public static readonly List<string> _securityGroupRootWebUserAccessReportActions = new List<string>()
        {
            RowActions.PermissionsMatrix,
            RowActions.ExternallySharedContent,
            RowActions.UniquePermissions,
            RowActions.UserActivity,
            RowActions.RemoveUsersFromAadGroup
        };

        public static readonly List<string> _office365GroupActions = new List<string>()
        {
            RowActions.RemoveUsersFromO365GroupSingleSelect
        };

        /// <summary>
        /// Direct access off the root web: remove and edit; the root web list below keeps only
        /// edit.
        /// </summary>
        public static readonly List<string> _directAccessActions = new List<string>()
        {
            RowActions.RemoveAccessSingleSelect,
            RowActions.EditPermissionsSingleSelect
        };

        public static readonly List<string> _directAccessOnRootWebActions = new List<string>()
        {
            RowActions.EditPermissionsSingleSelect
        };

        public static readonly List<string> _administratorActions = new List<string>()
        {
            RowActions.ChangeAdministrators
        };

        /// <summary>
        /// Group owners can be changed or demoted; off the root web the O365 group removal is
        /// appended as well.
        /// </summary>
        public static readonly List<string> _groupOwnerActions = new List<string>()
        {
            RowActions.ChangeOwners,
            RowActions.ChangeToMember
        };

        /// <summary>
        /// Not readonly: getExternallySharedContentReportActions assigns a new list to it on each
        /// call and returns that list.
        /// </summary>
        private static List<string> _externallySharedContentReportAction;

        /// <summary>
        /// The same four policy actions for every row of the permissions review policies overview.
        /// </summary>
        private static readonly List<string> _permissionReviewsPolicyActions = new List<string>()
        {
            RowActions.EditPermissionsReviewPolicy,
            RowActions.EnablePermissionsReviewPolicy,
            RowActions.DisablePermissionsReviewPolicy,
            RowActions.DeletePermissionsReviewPolicy
        };

        /// <summary>
        /// _changeOwners and _changeAdmins are the site-node results of
        /// GetPermissionsReviewNodeActions; the four lists after them add the reviewer enable or
        /// disable toggle for user nodes.
        /// </summary>
        private static readonly List<string> _changeOwners = new List<string>()
        {
            RowActions.ChangeOwners
        };

        private static readonly List<string> _changeAdmins = new List<string>()
        {
            RowActions.ChangeAdministrators
        };

        private static readonly List<string> _changeOwnersWithEnabling = new List<string>(_changeOwners)
        {
            RowActions.EnableUserAsReviewer
        };

        private static readonly List<string> _changeOwnersWithDisabling = new List<string>(_changeOwners)
        {
            RowActions.DisableUserAsReviewer
        };

        private static readonly List<string> _changeAdminsWithEnabling = new List<string>(_changeAdmins)
        {
            RowActions.EnableUserAsReviewer
        };

        private static readonly List<string> _changeAdminsWithDisabling = new List<string>(_changeAdmins)
        {
            RowActions.DisableUserAsReviewer
        };

        private static readonly List<string> _licensesUtilizationActions = new List<string>()
        {
            RowActions.InactiveLicensesReport
        };

        private static readonly List<string> _licensesManagementActions = new List<string>()
        {
            RowActions.RemoveAssignedLicensesOnUser
        };

        /// <summary>
        /// A separate empty instance returned for applied policy types that have no case in
        /// getAppliedPoliciesActions.
        /// </summary>
        private static readonly List<string> _appliedPoliciesActions = new List<string>()
        {
        };

        /// <summary>
        /// Permission review policies applied to a site can be edited or deleted through the
        /// permissions-review-specific actions, not the generic policy ones.
        /// </summary>
        private static readonly List<string> _appliedPermissionsReviewPolicyActions = new List<string>()
        {
            RowActions.EditPermissionsReviewPolicy,
            RowActions.DeletePermissionsReviewPolicy
        };

        /// <summary>
        /// Generic edit and delete for the three policy types grouped in getAppliedPoliciesActions.
        /// </summary>
        private static readonly List<string> _policiesActions = new List<string>()
        {
            RowActions.EditPolicy,
            RowActions.DeletePolicy
        };

        /// <summary>
        /// External users expiration policies offer edit only.
        /// </summary>
        private static readonly List<string> _externalUsersExpirationPoliciesActions = new List<string>()
        {
            RowActions.EditPolicy
        };

        private static readonly List<string> _applyPolicyActions = new List<string>()
        {
            RowActions.ApplyPolicy
        };

        private static readonly List<string> _policyViolationDetailsOverviewActions = new List<string>()
        {
            RowActions.GovernanceTaskDetails
        };

        private static readonly List<string> _provisioningTemplatesActions = new List<string>()
        {
            RowActions.EditProvisioningTemplate,
            RowActions.DeleteProvisioningTemplate
        };

        private static readonly List<string> _approvalPoliciesActions = new List<string>()
        {
            RowActions.EditApprovalPolicy,
            RowActions.DeleteApprovalPolicy
        };

        /// <summary>
        /// Main entry point for grid and tree rows. Each case casts item with as, so an item of
        /// another type reaches the selector as null. The selectors for content, sharing links,
        /// hierarchy, externally shared content, unique permissions, point users, users' groups and
        /// teams, and scheduled reports return the empty list for null. Most other cases read a
        /// property straight away and throw NullReferenceException. extraData is read only by the
        /// group access report, as a set of group names.
        /// </summary>
        public static List<string> GetActions(object item, ReportTypeEnum reportType, object extraData = null)
        {
            // A null row gets no actions before any cast or switch is attempted.
            if (item == null)
            {
                return _emptyAction;
            }

            switch (reportType)
            {
                case ReportTypeEnum.ContentReport:
                case ReportTypeEnum.AllItemsAndPagesReport:
                case ReportTypeEnum.TheseItemsOnlyReport:
                    // The three content report types share one selector that keys on root web,
                    // unique permissions and OneDrive.
                    return getContentReportActions(item as SiteContentTreeViewModel);
                case ReportTypeEnum.SharingLinksReport:
                case ReportTypeEnum.SharingLinksReportCluster:
                    return getSharingLinksReportActions(item as SharingLinksTreeViewModel);
                case ReportTypeEnum.SpecificPermissionsReport:
                case ReportTypeEnum.SpecificPermissionsReportMass:
                    return getHierarchyModelActions(item as ObjectHierarchyTreeViewModel);
                case ReportTypeEnum.ExternallySharedContentReport:
                    return getExternallySharedContentReportActions(item as ObjectHierarchyTreeViewModel);
                case ReportTypeEnum.GroupOverviewReport:
                    return getGroupOverviewReportActions(item as GroupOverviewGridViewModel);
                case ReportTypeEnum.GroupMembershipsReport:
                case ReportTypeEnum.GroupMembershipsUserReport:
                    // For these report types item is a boxed bool meaning "is owner"; any non-bool
                    // value casts to null and yields no actions.
                    return getGroupMembershipsUserReportActions(item as bool?);
                case ReportTypeEnum.GroupMembershipsReportGroups:
                    return getGroupMembershipsReportActions(item as GroupMembershipsTreeViewModel);
                case ReportTypeEnum.UserAccessOverview:
                    // Here the boxed bool is read as "is site collection overview".
                    return getUserAccessOverviewActions(item as bool?);
                case ReportTypeEnum.UserAccessOverviewReport:
                    return getUserAccessReportActions(item as UserAccessSharePointObjectViewModel);
                case ReportTypeEnum.UserDetailsReport:
                    // The value of item does not affect the result here: true is always passed, so
                    // the user details report gets _userDetailsPermissionsActions for every
                    // non-null row.
                    return getUserDetailsReportActions(true);
                case ReportTypeEnum.UserUnifiedGroupsReport:
                    return getUserGroupsAndTeamsActions(item as UserUnifiedGroupsGridViewModel);
                case ReportTypeEnum.ExternalUsersWithSpecificSharing:
                    return getTenantExternalUsersActions(item as bool?);
                case ReportTypeEnum.ExternalUsersReport:
                    return getExternalUsersActions(item as bool?);
                case ReportTypeEnum.UniquePermissionsReport:
                    return getActionCommandsForUniquePermissionsViewModel(item as UniquePermissionsTreeViewModel);
                case ReportTypeEnum.OrphanedUsersReport:
                    return getActionCommandsForOrphanedUsers();
                case ReportTypeEnum.PointUsersReport:
                case ReportTypeEnum.PointUsersGroupMemberReport:
                case ReportTypeEnum.PointGroupUsers:
                    return getPointUsersActions(item as PointUsersTreeViewModel);
                case ReportTypeEnum.PermissionsReviewSingleSiteTaskDetailsReport:
                    return getPermissionsReviewOwnerTaskDetailsActions(item as PermissionsReviewTaskDetailsViewModel);
                case ReportTypeEnum.PermissionsReviewGovernanceReport:
                    return getPermissionsReviewGovernanceActions(item as PermissionsReviewTaskDetailsViewModel);
                case ReportTypeEnum.OrphanedResources:
                    // The cast result is dereferenced here, so a row that is not an
                    // OrphanedResourcesGridViewModel throws NullReferenceException.
                    return getOrphanedResourcesActions((item as OrphanedResourcesGridViewModel).SiteType);
                case ReportTypeEnum.UsersWithPrivilegedAccess:
                    return getUsersWithPrivilegedAccessActions(item as UserWithPrivilegedAccessViewModel);
                case ReportTypeEnum.GovernanceInactiveContentUnresolvedReport:
                    // Inactive content rows are treated as active and inactive, so for most site
                    // types this yields KeepSite, DeleteSite, ArchiveSite,
                    // CreateManualInactiveContentReview and the details placeholder.
                    return getInactiveContentReportActions(item as InactiveContentReportGridViewModel);
                case ReportTypeEnum.GovernanceInactiveContentResolvedReport:
                    // The resolved inactive content report uses the selector named for unresolved
                    // content, keyed only on whether the site type is classic or OneDrive.
                    return getGovernanceInactiveContentUnresolvedActions(item as ISiteIconFormatter);
                case ReportTypeEnum.GovernanceLifecycleManagementReport:
                    return getLifecycleManagementActions(item as ISiteIconFormatter);
                case ReportTypeEnum.GovernanceHistoryResolvedReport:
                    return getGovernanceInactiveContentHistoryActions(item as HistoryGridViewModel);
                case ReportTypeEnum.GroupAccessReport:
                    // The group access report passes the raw item, not a cast, because the
                    // selector also accepts boxed enum values; extraData supplies the special
                    // security group names.
                    return getGroupAccessMemberActions(item, extraData as HashSet<string>);
                case ReportTypeEnum.ScheduledReportsReport:
                    return getScheduledReportsActions(item);
                case ReportTypeEnum.AlertsOverviewReport:
                    return getAlertOverviewReportsActions();
                case ReportTypeEnum.AlertsHistoryReport:
                    return getAlertHistoryReportActions(item as AlertsHistoryGridViewModel);
                case ReportTypeEnum.PermissionsReviewPoliciesOverviewReport:
                    return getPermissionReviewsPoliciesOverviewReportActions(item as PermissionsReviewPoliciesOverviewGridViewModel);
                case ReportTypeEnum.LicensesUtilizationReport:
                    return getLicensesUtilizationReportActions();
                case ReportTypeEnum.LicensesManagement:
                    return getLicensesManagementActions();
                case ReportTypeEnum.AppliedPoliciesReport:
                    return getAppliedPoliciesActions(item as AppliedPoliciesGridViewModel);
                case ReportTypeEnum.ApplyPoliciesOnSite:
                    return getApplyPoliciesOnSiteActions();
                case ReportTypeEnum.PolicyViolationDetailsOverviewReport:
                    return getPolicyViolationDetailsOverviewActions();
                case ReportTypeEnum.ProvisioningTemplatesReport:
                    return getProvisioningTemplatesActions();
                case ReportTypeEnum.ApprovalPoliciesOverviewReport:
                    return getApprovalPoliciesActions();
                // Any report type without a case here gets the shared empty list.
                default:
                    return _emptyAction;
            }
        }

        /// <summary>
        /// Only ScheduledReportsTreeViewModel rows get actions. For example IsSubscription true
        /// with IsSubscriptionPaused true returns send, edit, start and delete; IsSubscription
        /// false ignores the paused flag and returns preview and delete.
        /// </summary>
        private static List<string> getScheduledReportsActions(object item)
        {
            var res = item as ScheduledReportsTreeViewModel;
            if (res != null)
            {
                if (res.IsSubscription)
                {
                    if (res.IsSubscriptionPaused)
                    {
                        return _scheduledReportPausedSubscriptionActions;
                    }
                    else
                    {
                        return _scheduledReportActiveSubscriptionActions;
                    }
                }
                else
                {
                    return _scheduledReportActions;
                }
            }

            return _emptyAction;
        }

        private static List<string> getAlertOverviewReportsActions()
        {
            return _alertOverviewReportActions;
        }

        /// <summary>
        /// Only the Resolved status drops ResolveAlert; every other status, including ones added
        /// later, gets view plus resolve. A null item throws here.
        /// </summary>
        private static List<string> getAlertHistoryReportActions(AlertsHistoryGridViewModel item)
        {
            if (item.Status == AlertStatusEnum.Resolved)
            {
                return _alertResolvedHistoryReportActions;
            }

            return _alertUnresolvedHistoryReportActions;
        }

        /// <summary>
        /// Handles two kinds of item. FlatTreeListData rows are tested for root web, group view and
        /// SPObject in that order. Boxed ArtificialGroupTypeEnum or SecurityGroupTypeEnum values
        /// describe a member row. Anything that matches none of these, including FlatTreeListData
        /// rows of other entity types and artificial group values other than the two AAD ones, ends
        /// with _userInsideAadGroupActions.
        /// </summary>
        private static List<string> getGroupAccessMemberActions(object item, HashSet<string> specialSecurityGroups)
        {
            var baseGridModel = item as FlatTreeListData;
            if (baseGridModel != null)
            {
                var node = item as AccessReportSharePointObjectViewModel;
                // The root web check runs before the group view check, so a root web row gets the
                // root web list whatever else it is.
                if (node != null && node.IsRootWeb)
                {
                    return _userAccessRootWebActions;
                }

                if (item is GroupAccessGroupsView groupView)
                {
                    // Only security and mail-enabled security groups can offer
                    // AddMembersToSecurityGroup; every other group type returns empty at the end
                    // of this block.
                    if (groupView.GroupType == SecurityGroupTypeEnum.SecurityGroup || groupView.GroupType == SecurityGroupTypeEnum.MailEnabledSecurityGroup)
                    {
                        // A null set yields no actions, as does a name found in the set; for
                        // example a group named in specialSecurityGroups gets the empty list.
                        if (specialSecurityGroups != null && !specialSecurityGroups.Contains(groupView.Name))
                        {
                            return _commonSecurityGroupActions;
                        }
                    }

                    return _emptyAction;
                }

                // SharePoint objects other than the root web have no member actions.
                if (baseGridModel.EntityType == EntityTypeEnum.SPObject)
                {
                    return _emptyAction;
                }
            }

            // ArtificialGroupTypeEnum values other than AadGroupMember and AadGroupOwner fall
            // through; the later SecurityGroupTypeEnum test cannot match a boxed value of another
            // enum, so they reach the final return.
            if (item is ArtificialGroupTypeEnum artificialGroupType)
            {
                switch (artificialGroupType)
                {
                    case ArtificialGroupTypeEnum.AadGroupMember:
                        return _aadGroupMemberActions;
                    case ArtificialGroupTypeEnum.AadGroupOwner:
                        return _aadGroupOwnerActions;
                }
            }

            // SecurityGroup and FlatSecurityGroup members can be removed from the AAD group;
            // members of any other group type only get user activity.
            if (item is SecurityGroupTypeEnum securityGroupType)
            {
                switch (securityGroupType)
                {
                    case SecurityGroupTypeEnum.SecurityGroup:
                    case SecurityGroupTypeEnum.FlatSecurityGroup:
                        return _userInsideAadGroupActions;
                    default:
                        return _commonUserActions;
                }
            }

            return _userInsideAadGroupActions;
        }

        /// <summary>
        /// Overload for rows whose actions depend on their parent row; only the privileged access
        /// report is handled, every other report type gets no actions.
        /// </summary>
        public static List<string> GetActions(object treeNode, object parentTreeNode, ReportTypeEnum reportType)
        {
            if (treeNode == null)
            {
                return _emptyAction;
            }

            if (reportType == ReportTypeEnum.UsersWithPrivilegedAccess)
            {
                // Passing the parent lets non-site rows take their actions from the parent's site
                // type; the single-row overload leaves the parent null and such rows get none.
                return getUsersWithPrivilegedAccessActions(treeNode as UserWithPrivilegedAccessViewModel, parentTreeNode as UserWithPrivilegedAccessViewModel);
            }

            return _emptyAction;
        }

        /// <summary>
        /// Overload for principal rows under an object in the permission reports.
        /// spoHasUniquePermissions tells whether the object the principal sits on has unique
        /// permissions. For specific and user permission reports the site administrator action is
        /// appended to the principal actions through Concat and ToList, so those cases always
        /// return a new list.
        /// </summary>
        public static List<string> GetActions(object treeNode, object parentTreeNode, bool spoHasUniquePermissions, ReportTypeEnum reportType)
        {
            if (treeNode == null)
            {
                return _emptyAction;
            }

            switch (reportType)
            {
                case ReportTypeEnum.SpecificPermissionsReport:
                case ReportTypeEnum.SpecificPermissionsReportMass:
                    // Principals flagged NeedsProcess get nothing from getPrincipalNodesActions
                    // but may get ChangeAdministrators from the site admin helper, so the two
                    // results do not overlap.
                    var mainActions = getPrincipalNodesActions(treeNode as ISharingLinksPrincipal, parentTreeNode as ISharingLinksPrincipal, spoHasUniquePermissions, new HashSet<string>());
                    var siteAdminActions = getSiteAdminsPrincipalNodesActions(treeNode as PrincipalHierarchyTreeViewModel, parentTreeNode as PrincipalHierarchyTreeViewModel);
                    // Example: a NeedsProcess row whose ParentSiteType is Classic gives an empty
                    // first list and [ChangeAdministrators] from the second.
                    return mainActions.Concat(siteAdminActions).ToList();
                case ReportTypeEnum.UserPermissionsReport:
                case ReportTypeEnum.UserPermissionsReportMass:
                    var mainUserPermissionsActions = getPrincipalNodesActions(treeNode as ISharingLinksPrincipal, parentTreeNode as ISharingLinksPrincipal, spoHasUniquePermissions, new HashSet<string>());
                    // The cast may yield null; getSiteAdminsActionsForPermissionsReport reads
                    // principalNode without a null check, so the tree node must be a
                    // UserPermissionsTreeViewModel here.
                    var siteAdmin = getSiteAdminsActionsForPermissionsReport(treeNode as UserPermissionsTreeViewModel, parentTreeNode as UserPermissionsTreeViewModel);
                    return mainUserPermissionsActions.Concat(siteAdmin).ToList();
                case ReportTypeEnum.ExternallySharedContentReport:
                    return getPrincipalNodesActions(treeNode as ISharingLinksPrincipal, parentTreeNode as ISharingLinksPrincipal, spoHasUniquePermissions,
                        new HashSet<string>());
                default:
                    return _emptyAction;
            }
        }

        /// <summary>
        /// The row's contents do not matter; every permissions review policy gets the same four
        /// actions.
        /// </summary>
        private static List<string> getPermissionReviewsPoliciesOverviewReportActions(PermissionsReviewPoliciesOverviewGridViewModel item)
        {
            return _permissionReviewsPolicyActions;
        }

        /// <summary>
        /// The item is dereferenced, so it must be an AppliedPoliciesGridViewModel; policy types
        /// without a case get the empty _appliedPoliciesActions.
        /// </summary>
        private static List<string> getAppliedPoliciesActions(AppliedPoliciesGridViewModel item)
        {
            switch (item.PolicyType)
            {
                case PolicyTypeEnum.ExternalSharingReport:
                case PolicyTypeEnum.ActivitiesBasedPolicy:
                case PolicyTypeEnum.RegularUsersExpirationPolicies:
                    return _policiesActions;
                case PolicyTypeEnum.PermissionReviewPolicy:
                    return _appliedPermissionsReviewPolicyActions;
                case PolicyTypeEnum.ExternalUsersExpirationPolicies:
                    return _externalUsersExpirationPoliciesActions;
                default:
                    return _appliedPoliciesActions;
            }
        }

        private static List<string> getApplyPoliciesOnSiteActions()
        {
            return _applyPolicyActions;
        }

        /// <summary>
        /// Used directly by callers rather than through GetActions. Site nodes get change owners or
        /// change admins, while user nodes also get the reviewer toggle that reverses their current
        /// state. Example: with isClassic true, isSiteNode false and isUserEnabled true, the result
        /// is ChangeAdministrators then DisableUserAsReviewer. The site node check comes first, so
        /// isUserEnabled is ignored when isSiteNode is true.
        /// </summary>
        public static List<string> GetPermissionsReviewNodeActions(SiteTypeEnum siteType, bool isSiteNode = false, bool isUserEnabled = false)
        {
            // Private channels are grouped with the types IsClassicOrOneDrive accepts, so they get
            // administrator actions rather than owner actions.
            bool isClassic = siteType.IsClassicOrOneDrive() || siteType.IsPrivateChannel();
            if (isSiteNode)
            {
                if (!isClassic)
                {
                    return _changeOwners;
                }

                return _changeAdmins;
            }

            // An enabled reviewer is offered Disable and a disabled one Enable, never both.
            if (isUserEnabled)
            {
                if (!isClassic)
                {
                    return _changeOwnersWithDisabling;
                }

                return _changeAdminsWithDisabling;
            }

            if (!isClassic)
            {
                return _changeOwnersWithEnabling;
            }

            return _changeAdminsWithEnabling;
        }

        public static List<string> getPolicyViolationDetailsOverviewActions()
        {
            return _policyViolationDetailsOverviewActions;
        }
        
        public static List<string> getProvisioningTemplatesActions()
        {
            return _provisioningTemplatesActions;
        }
        
        public static List<string> getApprovalPoliciesActions()
        {
            return _approvalPoliciesActions;
        }

        #region Main methods for getting actions by report type
        // This method adds the needed actions for all data rows in Lifecycle Management report
        private static List<string> addLifecycleManagementActions(SiteTypeEnum siteType, SiteStateEnum siteState, ActivityTypeEnum siteActivity)
        {
            // A fresh list is built on each call, so callers may append to the result.
            var actions = new List<string>();

            // Site types for which IsOneDrive or IsPrivateChannel hold get an empty list with no
            // placeholder entry.
            if (siteType.IsOneDrive() || siteType.IsPrivateChannel())
            {
                return actions;
            }

            switch (siteState)
            {
                // An active site always offers delete, archive and a manual review; KeepSite is
                // added first, and only when the activity type is Inactive. Active and inactive
                // yields five entries in total counting the placeholder.
                case SiteStateEnum.Active:
                    if (siteActivity == ActivityTypeEnum.Inactive)
                    {
                        actions.Add(RowActions.KeepSite);
                    }

                    actions.Add(RowActions.DeleteSite);
                    actions.Add(RowActions.ArchiveSite);
                    actions.Add(RowActions.CreateManualInactiveContentReview);
                    break;
                case SiteStateEnum.Archived:
                    actions.Add(RowActions.RestoreArchivedSite);
                    actions.Add(RowActions.DeleteSite);
                    break;
                case SiteStateEnum.Deleted:
                    actions.Add(RowActions.RestoreDeletedSite);
                    break;
                // Locked sites get no state actions but still receive the details placeholder
                // below.
                case SiteStateEnum.Locked:
                    break;
                // Any state without a case throws instead of returning a partial list, so a new
                // SiteStateEnum value needs its own case here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(siteState), siteState, null);
            }

            // Appended last for every state that reaches this point, after the state-specific
            // actions.
            actions.Add(RowActions.LifecycleManagementDetailsPlaceholder);

            return actions;
        }

        /// <summary>
        /// Example: a non-root, non-unique OneDrive node falls through every test and gets just the
        /// four root web actions, while the same node on another site type gets BreakInheritance
        /// too.
        /// </summary>
        private static List<string> getContentReportActions(SiteContentTreeViewModel treeNode)
        {
            if (treeNode == null)
            {
                return _emptyAction;
            }

            if (treeNode.IsRootWeb)
            {
                return _rootWebSpoNodeActions;
            }

            if (treeNode.IsUnique)
            {
                if (treeNode.SiteType != SiteTypeEnum.OneDrive)
                {
                    return _uniqueSpoNodeActions;
                }

                return _uniqueOneDriveSpoNodeActions;
            }

            // Reached only for non-root nodes without unique permissions.
            if (treeNode.SiteType != SiteTypeEnum.OneDrive)
            {
                return _nonUniqueSpoNodeActions;
            }

            return _rootWebSpoNodeActions;
        }

        /// <summary>
        /// Chooses by EntityType: principals, site collections and SharePoint objects each have a
        /// case, and every other entity type gets nothing.
        /// </summary>
        private static List<string> getSharingLinksReportActions(SharingLinksTreeViewModel sharingLinkNode)
        {
            if (sharingLinkNode == null)
            {
                return _emptyAction;
            }

            switch (sharingLinkNode.EntityType)
            {
                case EntityTypeEnum.Principal:
                    // Only principals whose LinkTypeID is 6 can be removed from the link;
                    // principals with any other link type get no actions.
                    if (sharingLinkNode.LinkTypeID != 6)
                    {
                        return _emptyAction;
                    }

                    return _removePrincipalFromSpecificLinkAction;
                case EntityTypeEnum.SPSite:
                    return _sharingLinksReportSiteCollectionActions;
                // C# matches case labels regardless of their position, so the SPObject case below
                // is still reached even though it follows default.
                default:
                    return _emptyAction;

                case EntityTypeEnum.SPObject:
                    return _sharingLinksReportSpObjectActions;
            }
        }

        /// <summary>
        /// Root webs are chosen by exact site type: OneDrive, Classic and PublicChannel have their
        /// own lists and every other type gets the group and team list. Below the root web, unique
        /// objects get restore or stop sharing, and non-unique ones get break inheritance unless
        /// they are OneDrive.
        /// </summary>
        private static List<string> getHierarchyModelActions(ObjectHierarchyTreeViewModel treeNode)
        {
            if (treeNode == null)
            {
                return _emptyAction;
            }

            if (treeNode.IsRootWeb)
            {
                if (treeNode.SiteType == SiteTypeEnum.OneDrive)
                {
                    return _hierarchyOneDriveSiteActionCommands;
                }

                if (treeNode.SiteType == SiteTypeEnum.Classic)
                {
                    return _hierarchyClassicSiteActionCommands;
                }

                if (treeNode.SiteType == SiteTypeEnum.PublicChannel)
                {
                    return _hierarchyReportsCommonActions;
                }

                // Reached by any root web site type other than the three compared above.
                return _hierarchyGroupAndTeamActionCommands;
            }

            if (treeNode.IsUnique)
            {
                if (treeNode.SiteType != SiteTypeEnum.OneDrive)
                {
                    return _hierarchyUniqueObjectActionCommands;
                }

                return _hierarchyUniqueOneDriveObjectActionCommands;
            }

            // A non-unique OneDrive object falls through to the two common activity actions.
            if (treeNode.SiteType != SiteTypeEnum.OneDrive)
            {
                return _hierarchyNonUniqueObjectActionCommands;
            }

            return _hierarchyReportsCommonActions;
        }

        /// <summary>
        /// Uses the same rules as the specific permissions hierarchy and then adds
        /// PermissionsMatrixSingleSelect. Example: a Classic root web gives the four classic site
        /// actions plus this one, five entries. The copy keeps the shared hierarchy lists
        /// unchanged.
        /// </summary>
        private static List<string> getExternallySharedContentReportActions(ObjectHierarchyTreeViewModel treeNode)
        {
            if (treeNode == null)
            {
                return _emptyAction;
            }

            // The field is replaced on every call, so it always holds the list built for the most
            // recent node.
            _externallySharedContentReportAction = new List<string>(getHierarchyModelActions(treeNode))
            {
                RowActions.PermissionsMatrixSingleSelect
            };

            return _externallySharedContentReportAction;
        }

        /// <summary>
        /// A new list is returned. Example: a group that is not deleted or archived, in Active
        /// state with Inactive activity, on a site type that is neither OneDrive nor a private
        /// channel, gets 10 manage entries plus 5 lifecycle entries. The State value goes to
        /// addLifecycleManagementActions, which throws for a state it has no case for.
        /// </summary>
        private static List<string> getGroupOverviewReportActions(GroupOverviewGridViewModel group)
        {
            var actions = new List<string>(group.State.IsDeletedOrArchived() ? _groupOverviewReportActions : _groupOverviewManageActions);
            actions.AddRange(addLifecycleManagementActions(group.SiteType, group.State, group.ActivityType));
            return actions;
        }

        /// <summary>
        /// A null flag means the row carried no owner information and gets no actions; false
        /// selects member actions, true owner actions.
        /// </summary>
        private static List<string> getGroupMembershipsUserReportActions(bool? isOwner)
        {
            if (!isOwner.HasValue)
            {
                return _emptyAction;
            }

            if (!isOwner.Value)
            {
                return _groupMembershipsMemberActions;
            }

            return _groupMembershipsOwnerActions;
        }

        /// <summary>
        /// Group rows get the group actions; any other entity is treated as a user. The node must
        /// not be null, since EntityType is read straight away.
        /// </summary>
        private static List<string> getGroupMembershipsReportActions(GroupMembershipsTreeViewModel treeNode)
        {
            if (treeNode.EntityType == EntityTypeEnum.Group)
            {
                return _groupMembershipsGroupActions;
            }

            // HasFlag yields a plain bool, so the nullable argument always has a value here. A
            // role that includes the Owner flag, for example, returns RemoveUsersFromO365Group,
            // UserActivity and ChangeToMember.
            return getGroupMembershipsUserReportActions(treeNode.RoleType.HasFlag(UnifiedGroupMemberTypeEnum.Owner));
        }

        /// <summary>
        /// null gives nothing, false gives the three base user actions, true adds
        /// RemoveUserFromMultipleSites.
        /// </summary>
        private static List<string> getUserAccessOverviewActions(bool? isSiteCollectionOverview)
        {
            if (!isSiteCollectionOverview.HasValue)
            {
                return _emptyAction;
            }

            if (!isSiteCollectionOverview.Value)
            {
                return _baseUserActions;
            }

            return _userAccessOverviewSiteCollectionActions;
        }

        /// <summary>
        /// Chooses between the two user details lists; the dispatcher always passes true.
        /// </summary>
        private static List<string> getUserDetailsReportActions(bool isMultiSelect)
        {
            if (!isMultiSelect)
            {
                return _userAccessSiteCollectionActions;
            }

            return _userDetailsPermissionsActions;
        }

        /// <summary>
        /// Root webs are handled by getRootWebUserAccessReportActions; other nodes get a fresh list
        /// filled according to how access was given. Access types with no case get an empty new
        /// list. The node must be non-null.
        /// </summary>
        private static List<string> getUserAccessReportActions(UserAccessSharePointObjectViewModel node)
        {
            var isRootWeb = node.IsRootWeb;
            var givenThrough = node.GivenThroughType;

            // Allocated before the root web check, but the root web branch returns its own result.
            var mainActions = new List<string>();

            if (isRootWeb)
            {
                return getRootWebUserAccessReportActions(node);
            }

            switch (givenThrough)
            {
                case UserAccessGivenThroughEnum.Direct:
                    mainActions.AddRange(_directAccessActions);
                    return mainActions;
                case UserAccessGivenThroughEnum.SpGroup:
                    mainActions.AddRange(_sharePointGroupActions);
                    return mainActions;
                case UserAccessGivenThroughEnum.O365Group:
                    mainActions.AddRange(_office365GroupActions);
                    return mainActions;
                case UserAccessGivenThroughEnum.SecurityGroup:
                    mainActions.AddRange(_securityGroupUserAccessReportActions);
                    return mainActions;
                case UserAccessGivenThroughEnum.SpecificSharingLink:
                    mainActions.AddRange(_specificSharingLinkActions);
                    return mainActions;
                case UserAccessGivenThroughEnum.SharingLinks:
                    mainActions.AddRange(_sharingLinkActions);
                    return mainActions;
                case UserAccessGivenThroughEnum.Administrator:
                    mainActions.AddRange(_administratorActions);
                    return mainActions;
                // Group owners get three entries: ChangeOwners, ChangeToMember and
                // RemoveUsersFromO365GroupSingleSelect.
                case UserAccessGivenThroughEnum.GroupOwner:
                    mainActions.AddRange(_groupOwnerActions);
                    mainActions.AddRange(_office365GroupActions);
                    return mainActions;
                default:
                    return mainActions;
            }

        }

        /// <summary>
        /// Security group access returns its fixed five-entry list. Every other access type starts
        /// from a copy of the five root web actions and appends one group. For example Direct
        /// access adds EditPermissionsSingleSelect, giving six entries. O365Group and types without
        /// a case keep just the five.
        /// </summary>
        private static List<string> getRootWebUserAccessReportActions(UserAccessSharePointObjectViewModel node)
        {
            // Checked before the copy because this list replaces RemoveUserFromMultipleSites with
            // RemoveUsersFromAadGroup instead of adding to it.
            if (node.GivenThroughType == UserAccessGivenThroughEnum.SecurityGroup)
            {
                return _securityGroupRootWebUserAccessReportActions;
            }

            var mainActions = new List<string>();
            mainActions.AddRange(_userAccessRootWebActions);

            switch (node.GivenThroughType)
            {
                case UserAccessGivenThroughEnum.Direct:
                    mainActions.AddRange(_directAccessOnRootWebActions);
                    return mainActions;
                case UserAccessGivenThroughEnum.SpGroup:
                    mainActions.AddRange(_sharePointGroupRootWebActions);
                    return mainActions;
                case UserAccessGivenThroughEnum.SpecificSharingLink:
                    mainActions.AddRange(_specificSharingLinkActions);
                    return mainActions;
                case UserAccessGivenThroughEnum.SharingLinks:
                    mainActions.AddRange(_sharingLinkActions);
                    return mainActions;
                case UserAccessGivenThroughEnum.Administrator:
                    mainActions.AddRange(_administratorActions);
                    return mainActions;
                case UserAccessGivenThroughEnum.GroupOwner:
                    mainActions.AddRange(_groupOwnerActions);
                    return mainActions;
                default:
                    return mainActions;
            }
        }

        /// <summary>
        /// A row with no SiteType is treated as a plain AAD group unless its GroupType is
        /// FlatSecurityGroup. Flat security groups and rows with a site type are split by the Owner
        /// flag. Example: a row with a site type whose role lacks Owner gets
        /// RemoveUsersFromAadGroup, PermissionsMatrix, UserActivity and PromoteToOwner.
        /// </summary>
        private static List<string> getUserGroupsAndTeamsActions(UserUnifiedGroupsGridViewModel row)
        {
            if (row == null)
            {
                return _emptyAction;
            }

            if (!row.SiteType.HasValue && row.GroupType != SecurityGroupTypeEnum.FlatSecurityGroup)
            {
                return _userGroupsAndTeamsAadGroupActions;
            }

            if (!row.RoleTypeEnum.HasFlag(UnifiedGroupMemberTypeEnum.Owner))
            {
                return _userGroupsAndTeamsMemberActions;
            }

            return _userGroupsAndTeamsOwnerActions;
        }

        /// <summary>
        /// The same mapping as getTenantExternalUsersActions, with the flag read as root web: null
        /// gives nothing, false the two view actions, true adds RemoveUserFromMultipleSites.
        /// </summary>
        private static List<string> getExternalUsersActions(bool? isRootWeb)
        {
            if (!isRootWeb.HasValue)
            {
                return _emptyAction;
            }

            if (!isRootWeb.Value)
            {
                return _externalUsersWithNoAccessActions;
            }

            return _externalUsersActions;
        }

        /// <summary>
        /// null means the row carried no access information and gets nothing; false gives the two
        /// view actions, true also allows removing the user from sites.
        /// </summary>
        private static List<string> getTenantExternalUsersActions(bool? hasAccess)
        {
            if (!hasAccess.HasValue)
            {
                return _emptyAction;
            }

            if (!hasAccess.Value)
            {
                return _externalUsersWithNoAccessActions;
            }

            return _externalUsersActions;
        }

        /// <summary>
        /// Root webs and non-unique objects get the same three single-select actions. Unique
        /// objects add RestoreInheritance, or StopSharing when the site type is OneDrive.
        /// </summary>
        private static List<string> getActionCommandsForUniquePermissionsViewModel(UniquePermissionsTreeViewModel treeNode)
        {
            if (treeNode == null)
            {
                return _emptyAction;
            }

            if (treeNode.IsRootWeb)
            {
                return _uniquePermissionsCommonActions;
            }

            if (treeNode.IsUnique)
            {
                if (treeNode.SiteType != SiteTypeEnum.OneDrive)
                {
                    return _uniqueObjectActions;
                }

                return _uniqueOneDriveObjectActions;
            }

            return _uniquePermissionsCommonActions;
        }

        private static List<string> getActionCommandsForOrphanedUsers()
        {
            return _orphanedUserActions;
        }

        /// <summary>
        /// Done tasks offer nothing; every other status can still be reviewed. The item must be
        /// non-null.
        /// </summary>
        private static List<string> getPermissionsReviewOwnerTaskDetailsActions(PermissionsReviewTaskDetailsViewModel item)
        {
            if (item.Status == TaskStatusEnum.Done)
            {
                return _emptyAction;
            }

            return _permissionsReviewOwnerTaskDetailsActions;
        }

        /// <summary>
        /// Only tasks in Created status add ReviewSingleSitePermissions after the view-details
        /// action.
        /// </summary>
        private static List<string> getPermissionsReviewGovernanceActions(PermissionsReviewTaskDetailsViewModel item)
        {
            if (item.Status == TaskStatusEnum.Created)
            {
                return _permissionsReviewGovernanceReviewPendingActions;
            }

            return _permissionsReviewGovernanceActions;
        }

        /// <summary>
        /// Site rows are chosen by their own site type. Other rows need a parent and take the
        /// parent's site type, except rows whose Role is "Full Control", which get nothing. Site
        /// types that are neither classic/OneDrive nor unified group yield the empty list in both
        /// branches.
        /// </summary>
        private static List<string> getUsersWithPrivilegedAccessActions(UserWithPrivilegedAccessViewModel node, UserWithPrivilegedAccessViewModel parentNode = null)
        {
            // The node must be non-null; EntityType is read without a check.
            if (node.EntityType == EntityTypeEnum.SPSite)
            {
                if (node.SiteType.IsClassicOrOneDrive())
                {
                    return _usersWithPrivilegedAccessClassicAndOneDriveActions;
                }

                if (node.SiteType.IsUnifiedGroup())
                {
                    return _usersWithPrivilegedAccessModernSiteActions;
                }
            }
            else
            {
                // The single-row GetActions overload always lands here for non-site rows, since it
                // passes no parent.
                if (parentNode == null)
                {
                    return _emptyAction;
                }

                // The string comparison is exact and case-sensitive, so only the role text "Full
                // Control" exactly as written is excluded.
                if (node.Role == "Full Control")
                {
                    return _emptyAction;
                }

                // The parent's site type decides, since a non-site row does not carry one that is
                // used here.
                if (parentNode.SiteType.IsClassicOrOneDrive())
                {
                    return _usersWithPrivilegedAccessClassicAndOneDriveActions;
                }

                if (parentNode.SiteType.IsUnifiedGroup())
                {
                    return _usersWithPrivilegedAccessModernSiteActions;
                }
            }

            return _emptyAction;
        }

        /// <summary>
        /// Every row is evaluated as an active, inactive site; only the row's site type varies.
        /// </summary>
        private static List<string> getInactiveContentReportActions(InactiveContentReportGridViewModel item)
        {
            return addLifecycleManagementActions(item.SiteType, SiteStateEnum.Active, ActivityTypeEnum.Inactive);
        }

        /// <summary>
        /// Only Archived and Deleted completed actions have follow-up actions; any other completed
        /// action yields the empty list.
        /// </summary>
        private static List<string> getGovernanceInactiveContentHistoryActions(HistoryGridViewModel item)
        {
            if (item.CompleteAction == Base.Enums.InactiveContentActionsEnum.Archived)
            {
                return _governanceInactiveContentHistoryActionsForArchived;
            }

            if (item.CompleteAction == Base.Enums.InactiveContentActionsEnum.Deleted)
            {
                return _governanceInactiveContentHistoryActionsForDeleted;
            }

            return _emptyAction;
        }

        /// <summary>
        /// Reused by the resolved inactive content report: classic or OneDrive sites get the
        /// change-admins variant, all others the change-owners variant.
        /// </summary>
        private static List<string> getGovernanceInactiveContentUnresolvedActions(ISiteIconFormatter item)
        {
            if (item.SiteType.IsClassicOrOneDrive())
            {
                return _governanceInactiveContentUnresolvedWithChangeAdminActions;
            }

            return _governanceInactiveContentUnresolvedWithChangeOwnerActions;
        }

        /// <summary>
        /// A single action per row, chosen the same way: ChangeAdministrators for classic or
        /// OneDrive, ChangeOwners otherwise.
        /// </summary>
        private static List<string> getLifecycleManagementActions(ISiteIconFormatter item)
        {
            if (item.SiteType.IsClassicOrOneDrive())
            {
                return _lifecycleManagementAdminActions;
            }

            return _lifecycleManagementOwnerActions;
        }

        /// <summary>
        /// Unified group sites change owners; every other site type, including unknown ones,
        /// changes administrators.
        /// </summary>
        private static List<string> getOrphanedResourcesActions(SiteTypeEnum siteType)
        {
            if (siteType.IsUnifiedGroup())
            {
                return _orphanedGroupsActions;
            }

            return _orphanedSitesActions;
        }

        private static List<string> getLicensesUtilizationReportActions()
        {
            return _licensesUtilizationActions;
        }

        private static List<string> getLicensesManagementActions()
        {
            return _licensesManagementActions;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Offers ChangeAdministrators only on Classic or OneDrive sites, using exact equality
        /// rather than the site type extension methods. The principal's ParentSiteType and, when
        /// present, the parent's must both be Classic or OneDrive. Then the principal or its parent
        /// must be flagged NeedsProcess. Example: a principal on a Classic site whose parent is
        /// NeedsProcess gets [ChangeAdministrators].
        /// </summary>
        private static List<string> getSiteAdminsPrincipalNodesActions(PrincipalHierarchyTreeViewModel principalNode, PrincipalHierarchyTreeViewModel parentNode)
        {
            if (principalNode == null ||
                (principalNode.ParentSiteType != SiteTypeEnum.Classic && principalNode.ParentSiteType != SiteTypeEnum.OneDrive))
            {
                return _emptyAction;
            }

            // A missing parent passes this check; only a parent on another site type blocks the
            // action.
            if (parentNode != null && parentNode.ParentSiteType != SiteTypeEnum.Classic && parentNode.ParentSiteType != SiteTypeEnum.OneDrive)
            {
                return _emptyAction;
            }

            if (principalNode.ArtificialGroupType == ArtificialGroupTypeEnum.NeedsProcess ||
                (parentNode != null && parentNode.ArtificialGroupType == ArtificialGroupTypeEnum.NeedsProcess))
            {
                return _siteAdministratorsActions;
            }

            return _emptyAction;
        }

        /// <summary>
        /// Same NeedsProcess test as the helper above but with no site type restriction and no null
        /// check on principalNode, which must therefore be non-null.
        /// </summary>
        private static List<string> getSiteAdminsActionsForPermissionsReport(UserPermissionsTreeViewModel principalNode, UserPermissionsTreeViewModel parentNode)
        {
            if (principalNode.ArtificialGroupType == ArtificialGroupTypeEnum.NeedsProcess ||
                (parentNode != null && parentNode.ArtificialGroupType == ArtificialGroupTypeEnum.NeedsProcess))
            {
                return _siteAdministratorsActions;
            }

            return _emptyAction;
        }

        /// <summary>
        /// Decides principal row actions in three stages: flags on the principal itself, then
        /// principals at top level (no parent) by principal type, then principals nested under a
        /// parent. Nested principals are handled by SharePoint group rules first and AAD group
        /// rules after. Names in everyoneSecurityGroups reduce a top-level AAD security group to
        /// plain edit and remove; a null set counts as no match.
        /// </summary>
        private static List<string> getPrincipalNodesActions(ISharingLinksPrincipal principalNode, ISharingLinksPrincipal parentNode, bool spoHasUniquePermissions, HashSet<string> everyoneSecurityGroups)
        {
            // NeedsProcess principals get no principal actions; GetActions may still append the
            // site administrator action for them.
            if (principalNode == null || principalNode.ArtificialGroupType == ArtificialGroupTypeEnum.NeedsProcess)
            {
                return _emptyAction;
            }

            // Principals flagged NeedsToManageSharingLink only allow removing the link, whatever
            // their type or parent.
            if (principalNode.ArtificialGroupType == ArtificialGroupTypeEnum.NeedsToManageSharingLink)
            {
                return _removeSharingLinkAction;
            }

            // Without a parent the principal sits directly on the object; for every type except
            // SharePoint groups, an inheriting object offers nothing beyond user activity for
            // users.
            if (parentNode == null)
            {
                switch (principalNode.PrincipalType)
                {
                    case PrincipalTypeEnum.AadSecurityGroup:
                        {
                            if (!spoHasUniquePermissions)
                            {
                                return _emptyAction;
                            }

                            // Rows that are not GridRowData skip the name lookup and get the full
                            // security group list.
                            var gridRow = principalNode as GridRowData;
                            //The Everyone, Everyone except external user and Sharing link  groups, as well as external users can only be removed from the object
                            if (gridRow != null && everyoneSecurityGroups != null && everyoneSecurityGroups.Contains(gridRow.Name))
                            {
                                return _principalOnUniqueObjectActions;
                            }

                            return _securityGroupOnUniqueObjectActions;
                        }
                    // Connected and private channel member groups cannot take
                    // AddMembersToSecurityGroup, so they get only edit and remove.
                    case PrincipalTypeEnum.ConnectedSecurityGroup:
                    case PrincipalTypeEnum.TeamsPrivateChannelMembersGroup:
                        {
                            if (!spoHasUniquePermissions)
                            {
                                return _emptyAction;
                            }

                            return _principalOnUniqueObjectActions;
                        }
                    // A SharePoint group can still be deleted when the object inherits
                    // permissions; the other three actions need unique permissions.
                    case PrincipalTypeEnum.SPGroup:
                        {
                            if (!spoHasUniquePermissions)
                            {
                                return _deleteSharePointGroupAction;
                            }

                            return _spGroupOnUniqueObjectActions;
                        }
                    // Users keep UserActivitySingleSelect on inheriting objects and add edit and
                    // remove on unique ones.
                    case PrincipalTypeEnum.User:
                        {
                            if (!spoHasUniquePermissions)
                            {
                                return _commonUserActions;
                            }

                            return _userOnUniqueObjectActions;
                        }
                    default:
                        return _emptyAction;
                }
            }

            // Nested principals under a SharePoint group. A sharing link group parent decides
            // alone, before the principal's type is read; other parents go by principal type.
            if (parentNode.PrincipalType == PrincipalTypeEnum.SPGroup)
            {
                if (parentNode.ArtificialGroupType == ArtificialGroupTypeEnum.NeedsToManageSharingLink)
                {
                    // Only a GroupSharingLinkKindID of 6 allows removing the principal from the
                    // link; null or any other value leaves just user activity.
                    if (!parentNode.GroupSharingLinkKindID.HasValue || parentNode.GroupSharingLinkKindID != 6)
                    {
                        return _commonUserActions;
                    }

                    return _removePrincipalFromSpecificLinkAction;
                }

                // Principal types without a case here leave the switch and continue to the AAD
                // group checks below.
                switch (principalNode.PrincipalType)
                {
                    case PrincipalTypeEnum.User:
                        {
                            // Members of a NeedsProcess SharePoint group cannot be removed from
                            // it; users keep user activity and the two group types get nothing.
                            if (parentNode.ArtificialGroupType != ArtificialGroupTypeEnum.NeedsProcess)
                            {
                                return _userInsideSpGroupActions;
                            }

                            return _commonUserActions;
                        }

                    case PrincipalTypeEnum.AadSecurityGroup:
                        {
                            if (parentNode.ArtificialGroupType != ArtificialGroupTypeEnum.NeedsProcess)
                            {
                                return _securityGroupInsideSpGroupActions;
                            }

                            return _emptyAction;
                        }

                    case PrincipalTypeEnum.ConnectedSecurityGroup:
                    case PrincipalTypeEnum.TeamsPrivateChannelMembersGroup:
                        {
                            if (parentNode.ArtificialGroupType != ArtificialGroupTypeEnum.NeedsProcess)
                            {
                                return _principalInsideSpGroupActions;
                            }

                            return _emptyAction;
                        }
                }
            }

            // Tested before the general AAD check so users in groups with a connected site get the
            // O365 removal action instead of the AAD one.
            if (parentNode.PrincipalType.IsAadGroupWithConnectedSiteType() &&
                principalNode.PrincipalType == PrincipalTypeEnum.User)
            {
                return _userInsideO365GroupActions;
            }

            // Any principal under another AAD group type, including non-users under a connected
            // group, gets user activity plus removal from the AAD group.
            if (parentNode.PrincipalType.IsAadGroupType())
            {
                return _userInsideAadGroupActions;
            }

            // Parents that are neither SharePoint nor AAD groups give nested principals no
            // actions.
            return _emptyAction;
        }

        /// <summary>
        /// Every non-null point user node gets the same single action.
        /// </summary>
        private static List<string> getPointUsersActions(PointUsersTreeViewModel pointUserNode)
        {
            if (pointUserNode == null)
            {
                return _emptyAction;
            }

            return _pointUsersActions;
        }

        #endregion
    }
}

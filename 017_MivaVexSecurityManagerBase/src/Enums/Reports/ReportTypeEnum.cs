using MivaVex.SecurityManager.Base.Helpers;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    /// <summary>
    /// Values are explicit and grouped into numeric ranges (600s, 5000s, 8000s and so on); gaps are
    /// unused numbers, and new members need an explicit unused value.
    /// </summary>
    [TypeScript]
    public enum ReportTypeEnum
    {
        /// <summary>
        /// Negative, so it sorts below None (0), which is the default of an unset field.
        /// </summary>
        TestReport = -1,
        None = 0,
        ObjectPermissions = 1,
        TenantUnifiedGroupsMembershipDetails = 3,
        ExternalUsers = 4,
        AnonymousLinks = 8,
        GroupMemberships = 14,
        ExternallySharedContent = 16,
        UsersWithPrivilegedAccess = 21,
        OrphanedResources = 23,
        OrphanedUsers = 25,
        UniquePermissionsReport = 31,
        AllExternalUsers = 34,
        TeamChannels = 41,
        AllUsers = 52,
        UserDetails = 63,
        UserGroupsAndTeams = 64,
        UserAccess = 67,
        UserDetailsInfo = 68,
        UserOneDrive = 69,
        UserAnalytics = 71,
        SharingLinksTree = 72,
        UserAccessOverview = 73,

        /// <summary>
        /// Here the numbering jumps from the 70s to 90.
        /// </summary>
        PermissionsMatrixCompact = 90,
        TeamChannelGeneralInfo = 91,
        /// <summary>
        /// From here the 500s group the audit reports.
        /// </summary>
        AuditOverview = 507,
        SitePermissionsActivities = 510,
        FileAndPageActivities = 511,
        UserActivities = 512,
        AlertHistoryDetailsAudit = 513,
        // The per-workload audit reports that ReportTypeExtensions counts as audit reports; no
        // number was given for them, so they take the next free ones of the audit block.
        AuditSharePoint = 514,
        AuditOneDriveForBusiness = 515,
        AuditTeams = 516,

        /// <summary>
        /// 600s: site, group and content overviews; 610 and 611 are unused.
        /// </summary>
        SiteOverview = 600,
        SpObjectFlatContent = 602,
        SpObjectTreeContent = 603,
        SiteStructure = 604,
        GroupOverview = 605,
        GroupDetailsInfo = 606,
        GroupAnalytics = 607,
        PermissionsSummary = 608,
        InactiveContent = 609,
        TeamsWithPrivateChannels = 612,
        PrivateChannelMemberships = 613,
        GroupAccess = 614,
        SecurityGroupOverview = 615,
        SharePointGroups = 616,

        /// <summary>
        /// 700s: general info and analytics for single objects.
        /// </summary>
        SiteGeneralInfo = 700,
        WebGeneralInfo = 701,
        ListGeneralInfo = 702,
        ListItemGeneralInfo = 703,
        SpObjectAnalytics = 704,

        /// <summary>
        /// 800s: sync status, task details and inactive content; 805 is unused.
        /// </summary>
        AllSitesAnalytics = 800,
        SyncStatus = 801,
        PermissionsOverviewTaskOwnerDetails = 802,
        PermissionsOverviewTaskAdminDetails = 803,
        PermissionsReviewSiteDetails = 804,
        InactiveContentSiteDetails = 806,
        InactiveContentTargetingPreview = 807,

        /// <summary>
        /// Access review reports continue in the 800s; 816 is unused.
        /// </summary>
        PermissionsReviewGroupMembership = 808,
        PermissionsReviewPermissionsMatrixCompact = 809,
        PermissionsReviewUserAccessOverview = 810,
        PermissionsReviewPermissionsReport = 811,
        PermissionsReviewUserAccess = 812,
        PermissionsReviewActionOverviewReport = 813,
        PermissionsReviewGovernanceActionOverviewReport = 814,
        PermissionsReviewPoliciesOverviewReport = 815,

        PermissionsReviewReviewersBySitesReport = 817,
        PermissionsReviewReviewersByUsersReport = 818,

        /// <summary>
        /// 900s: inactive content governance.
        /// </summary>
        GovernanceInactiveContentAwaitingResponse = 900,
        GovernanceInactiveContentHistory = 901,

        GovernanceInactiveContentDashboardCharts = 902,
        GovernanceInactiveContentDashboardStatic = 903,

        ScheduledReports = 1000,

        /// <summary>
        /// 2000s: collaborators, admin reports, actions and alerts.
        /// </summary>
        PointCollaboratorsOverview = 2000,
        PointCollaboratorDetails = 2001,
        PointAdminsReport = 2002,
        PointGlobalViewersReport = 2003,
        PointExchangeAdminsReport = 2004,
        ActionOverview = 2100,
        AlertPolicyOverview = 2101,
        AlertsHistory = 2102,
        AlertHistoryDetails = 2103,

        ExchangeLog = 3000,
        DashboardInventory = 4000,
        DashboardUsers = 4001,
        DashboardGovernanceInfo = 4002,
        DashboardLicensesInfo = 4003,

        /// <summary>
        /// 5000s start at 5001; 5029 is unused.
        /// </summary>
        VoyagerUserActivity = 5001,
        VoyagerDepartmentActivity = 5002,
        VoyagerPageActivityDashboard = 5003,
        VoyagerDocumentActivityDashboard = 5004,
        VoyagerUserActivityDashboard = 5005,
        SharePointAnalyticsDashboard = 5006,
        VoyagerSiteActivityDashboard = 5007,
        VoyagerMostPopularContent = 5008,
        VoyagerSingleObjectSiteActivity = 5009,
        VoyagerSingleObjectUserActivity = 5010,
        VoyagerSingleObjectDocumentActivity = 5011,
        VoyagerSingleObjectPageActivity = 5012,
        VoyagerActiveUsers = 5013,
        VoyagerSingleObjectActiveUsers = 5014,
        VoyagerGeneralOverviewTeamsDashboard = 5015,
        VoyagerMessagesTeamsDashboard = 5016,
        VoyagerCallsTeamsDashboard = 5017,
        VoyagerUserChatCollaboration = 5018,
        VoyagerUserCallCollaboration = 5019,
        VoyagerMicrosoftTeamsActivity = 5020,
        VoyagerMicrosoftTeamsChannelsActivity = 5021,
        VoyagerMicrosoftTeamsUsersActivity = 5022,
        VoyagerUserCollaborationSummary = 5023,
        VoyagerDepartmentFilter = 5024,
        VoyagerActiveCollaborators = 5025,
        VoyagerActiveCallCollaborators = 5026,
        VoyagerActiveChatCollaborators = 5027,
        VoyagerSingleMicrosoftTeamActivity = 5028,
        VoyagerAdoptionEngagement = 5030,
        VoyagerAdoptionServices = 5031,
        VoyagerAdoptionUsage = 5032,
        VoyagerSingleMicrosoftTeamChannelActivity = 5033,
        VoyagerSingleMicrosoftTeamUserActivity = 5034,
        VoyagerAdoptionEngagementUser = 5035,

        LicensesOverview = 6000,
        LicensesUsageByService = 6001,
        LicensesDistribution = 6002,
        InactiveLicenses = 6003,

        /// <summary>
        /// 7000 and 8000s: policy reports.
        /// </summary>
        AppliedPolicies = 7000,
        MaxGroupOwnersPolicy = 8000,
        MinGroupOwnersPolicy = 8001,
        ApplyPoliciesOnSites = 8002,
        PolicyViolationsOverview = 8003,
        PolicyViolationsHistory = 8004,
        OrphanedGroupsAndTeamsPolicyVoting = 8005,
        OrphanedGroupsAndTeamsPolicyVoteResults = 8006,
        PolicyViolationDetails = 8007,
        PolicyViolationDetailsHistory = 8008,
        ExternalUsersExpirationPolicy = 8009,

        /// <summary>
        /// 9000s: provisioning.
        /// </summary>
        ProvisioningTemplates = 9000,
        ProvisioningRequestsOverview = 9001,

        ApprovalPolicies = 10000
    }
}

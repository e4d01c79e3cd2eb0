/*
 * Builds report objects on request and keeps a static registry of metadata about every report type
 * it serves. The static constructor fills a shared dictionary once. For each registered report
 * class it reads the ReportDescriptorAttribute and the optional ReportSecurityAttribute. It then
 * builds a sample instance through a factory that has no dependencies, to capture the control type
 * and filter settings. At run time the injected constructor supplies repositories and services,
 * and GetReport passes each report constructor the subset it declares, with Content and
 * ContentTreeView switching class when any Voyager endpoint is enabled.
 */
using AutoMapper;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Data;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Business.Tasks;
using MivaVex.SecurityManager.Business.Tasks.TaskManager;
using MivaVex.SecurityManager.Business.Tasks.Targeting;
using MivaVex.SecurityManager.Reports.ActionReports;
using MivaVex.SecurityManager.Reports.Alerts;
using MivaVex.SecurityManager.Reports.Analytics;
using MivaVex.SecurityManager.Reports.Approvals;
using MivaVex.SecurityManager.Reports.AutomatedWorkflows;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Cleanup;
using MivaVex.SecurityManager.Reports.Dashboard;
using MivaVex.SecurityManager.Reports.ExternallySharedReports;
using MivaVex.SecurityManager.Reports.GroupsAndTeamsReports;
using MivaVex.SecurityManager.Reports.LifecycleManagement.Governance;
using MivaVex.SecurityManager.Reports.LifecycleManagement.InactiveContent;
using MivaVex.SecurityManager.Reports.Licenses;
using MivaVex.SecurityManager.Reports.ManageAccess;
using MivaVex.SecurityManager.Reports.PermissionReports;
using MivaVex.SecurityManager.Reports.PermissionsSummaryReports;
using MivaVex.SecurityManager.Reports.PolicyReports.ExternalUsersExpiration;
using MivaVex.SecurityManager.Reports.PolicyReports.Governance;
using MivaVex.SecurityManager.Reports.PolicyReports.Governance.Details;
using MivaVex.SecurityManager.Reports.PolicyReports.GroupPolicyDetailsReports;
using MivaVex.SecurityManager.Reports.PolicyReports.OrphanedGroupsAndTeamsReports;
using MivaVex.SecurityManager.Reports.Provisioning;
using MivaVex.SecurityManager.Reports.ReportViews;
using MivaVex.SecurityManager.Reports.ScheduledReports;
using MivaVex.SecurityManager.Reports.SharePointObjectGeneralInfoReports;
using MivaVex.SecurityManager.Reports.SiteDetailsReports;
using MivaVex.SecurityManager.Reports.Tasks;
using MivaVex.SecurityManager.Reports.Tasks.Policies;
using MivaVex.SecurityManager.Reports.UserReports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Reports.Voyager;
using MivaVex.SecurityManager.Reports.Voyager.SingleTeamActivity;
using MivaVex.SecurityManager.SPO.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Reports.Audit;
using MivaVex.SecurityManager.Reports.Log;
using MivaVex.SecurityManager.Reports.Audit.Exchange;
using MivaVex.SecurityManager.Reports.Audit.Activities;
using MivaVex.SecurityManager.Reports.Audit.Alerts;

namespace MivaVex.SecurityManager.Reports.ReportFactory
{
    /// <summary>
    /// Instances differ only in their injected dependencies. The metadata registry is static and
    /// shared by every instance, including the dependency-less instances created while the registry
    /// is being filled.
    /// </summary>
    public class ReportFactory : IReportFactory
    {
        /// <summary>
        /// Keyed by report type. Only registerReports writes it, from the static constructor; after
        /// that GetReport, GetFlatRegisteredReportInfos and GetRegisteredReportInfo only read it.
        /// Dictionary supports concurrent readers when nothing writes, so these reads need no lock.
        /// Add throws ArgumentException for a key that is already present. Registering the same
        /// ReportTypeEnum twice therefore makes the static constructor fail, and every later use of
        /// ReportFactory then fails with TypeInitializationException.
        /// </summary>
        private static readonly Dictionary<ReportTypeEnum, RegisteredReportInfo> _reportTypesByType = new Dictionary<ReportTypeEnum, RegisteredReportInfo>();

        //Injected dependencies
        private readonly IPrincipalRepository _principalRepository;
        /// <summary>
        /// Sites repository: passed to more report constructors than any other dependency except
        /// the tenant repository. It is null in the sample factory used for registration.
        /// </summary>
        private readonly ISitesRepository _sitesRepository;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISiteService _siteService;
        private readonly IReportRepository _reportRepository;
        private readonly IMapper _mapper;
        private readonly ITenantRepository _tenantRepository;
        private readonly IAuditService _auditService;
        /// <summary>
        /// Consumed only by the SitesAnalytics case, which builds AllSitesAnalyticsReport.
        /// </summary>
        private readonly IAnalyticsRepository _analyticsRepository;
        /// <summary>
        /// Passed to ActionsOverviewReport and to both permission review action overview reports.
        /// </summary>
        private readonly IActionLogsService _actionLogsService;
        /// <summary>
        /// Used by the three SharePoint activity reports: site permissions activities, file and
        /// page activities, and user activities.
        /// </summary>
        private readonly IAuditSecurityService _auditSecurityService;
        private readonly IUnifiedGroupsService _unifiedGroupService;
        /// <summary>
        /// Only GroupAccessReport and SecurityGroupOverviewReport receive this repository.
        /// </summary>
        private readonly ISecurityGroupsRepository _securityGroupsRepository;
        private readonly ITaskRepository _taskRepository;
        private readonly IPointRolesService _pointRolesService;
        private readonly ITaskSiteTargetService _taskSiteTargetService;
        private readonly ITaskService _taskService;
        /// <summary>
        /// Its only consumer in reportInstance is DashboardGovernanceInfo.
        /// </summary>
        private readonly ITaskManagerFactory _taskManagerFactory;
        /// <summary>
        /// Its only consumer in reportInstance is PointCollaboratorsDetailsReport.
        /// </summary>
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly ITenantService _tenantService;
        private readonly IReportViewService _reportViewService;
        /// <summary>
        /// Its only consumer in reportInstance is ScheduledReportsOverviewReport.
        /// </summary>
        private readonly ISubscriptionsRepository _subscriptionsRepository;
        private readonly IAlertService _alertService;
        private readonly IAlertHistoryService _alertHistoryService;
        private readonly IAlertPrincipalService _alertPrincipalService;
        private readonly IPermissionsReviewPolicyRepository _permissionsReviewPolicyRepository;
        private readonly IPermissionsReviewPolicyService _permissionsReviewPolicyService;
        /// <summary>
        /// This field and the alert context factory below are passed only to
        /// AlertHistoryDetailsReport.
        /// </summary>
        private readonly IAlertFactory _alertFactory;
        private readonly IAlertContextFactory _alertContextFactory;
        private readonly ISettingsService _settingsService;
        private readonly IPrincipalService _principalService;
        /// <summary>
        /// Given to every Voyager report, to the two extended content reports chosen in
        /// resolveVoyagerReportInstance, and to FileAndPageActivitiesReport.
        /// </summary>
        private readonly IVoyagerServiceClientFactory _voyagerServiceClientFactory;
        /// <summary>
        /// Passed to the single-object activity dashboards and to the chat, call and collaboration
        /// summary reports.
        /// </summary>
        private readonly IVoyagerReportMultiplexingService _voyagerReportMultiplexingService;
        private readonly ILicensesRepository _licensesRepository;
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        /// <summary>
        /// Its only consumer in reportInstance is OrphanedGroupsAndTeamsPolicyVoteResultsReport.
        /// </summary>
        private readonly IPolicyViolationService _policyViolationService;
        /// <summary>
        /// Its only consumer in reportInstance is the AllUsers report.
        /// </summary>
        private readonly ISystemPrincipalsService _systemPrincipalsService;
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly IProvisioningModule _provisioningModule;
        private readonly IApprovalsModule _approvalsModule;
        /// <summary>
        /// Shared by ProvisioningTemplatesReport and ApprovalPoliciesReport; each pairs it with its
        /// own module.
        /// </summary>
        private readonly IApprovalsAndProvisioningInitializer _approvalsAndProvisioningInitializer;

        /// <summary>
        /// The runtime runs this once, before the first instance is created or any static member is
        /// used, so the registry is complete before a public method can read it. An exception
        /// during registration escapes as TypeInitializationException and leaves the type unusable
        /// for the rest of the process, including construction through the public constructor.
        /// Examples are a class with no descriptor attribute, or a duplicate key.
        /// </summary>
        static ReportFactory()
        {
            registerReports();
        }

        /// <summary>
        /// Called only from extractReportDescription, to get an object on which reportInstance can
        /// run during static registration. Every dependency field stays null, so each report built
        /// through it receives null for every argument.
        /// </summary>
        private ReportFactory()
        {}


        /// <summary>
        /// Stores the injected dependencies without checking them, so a null argument only surfaces
        /// when a report that received it dereferences it. The parameter order differs from the
        /// field order in places: reportRepository comes before siteService, and tenantRepository
        /// before mapper. Match a new dependency by name rather than by position.
        /// </summary>
        public ReportFactory(IPrincipalRepository principalRepository,
                             ISitesRepository sitesRepository,
                             IUnifiedGroupsRepository unifiedGroupsRepository,
                             ISharePointObjectsRepository sharePointObjectsRepository,
                             IReportRepository reportRepository,
                             ISiteService siteService,
                             ITenantRepository tenantRepository,
                             IMapper mapper,
                             IAuditService auditService,
                             IAnalyticsRepository analyticsRepository,
                             IActionLogsService actionLogsService,
                             IAuditSecurityService auditSecurityService,
                             IUnifiedGroupsService unifiedGroupService,
                             ISecurityGroupsRepository securityGroupsRepository,
                             ITaskRepository taskRepository,
                             IPointRolesService pointRolesService,
                             ITaskSiteTargetService taskSiteTargetService,
                             ITaskService taskService,
                             ITaskManagerFactory taskManagerFactory,
                             IPointSecurityContextFactory pointSecurityContextFactory,
                             ITenantService tenantService,
                             IReportViewService reportViewService,
                             ISubscriptionsRepository subscriptionsRepository,
                             IAlertService alertService,
                             IAlertHistoryService alertHistoryService,
                             IAlertPrincipalService alertPrincipalService,
                             IPermissionsReviewPolicyRepository permissionsReviewPolicyRepository,
                             IPermissionsReviewPolicyService permissionsReviewPolicyService,
                             IAlertFactory alertFactory,
                             IAlertContextFactory alertContextFactory,
                             ISettingsService settingsService,
                             IPrincipalService principalService,
                             IVoyagerServiceClientFactory voyagerServiceClientFactory,
                             IVoyagerReportMultiplexingService voyagerReportMultiplexingService,
                             ILicensesRepository licensesRepository,
                             IPolicyEnforcementRepository policyEnforcementRepository,
                             IPolicyViolationService policyViolationService,
                             ISystemPrincipalsService systemPrincipalsService,
                             IGlobalOptionsService globalOptionsService,
                             IProvisioningModule provisioningModule,
                             IApprovalsModule approvalsModule,
                             IApprovalsAndProvisioningInitializer approvalsAndProvisioningInitializer)
        {
            _principalRepository = principalRepository;
            _sitesRepository = sitesRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _reportRepository = reportRepository;
            _siteService = siteService;
            _mapper = mapper;
            _tenantRepository = tenantRepository;
            _auditService = auditService;
            _analyticsRepository = analyticsRepository;
            _actionLogsService = actionLogsService;
            _auditSecurityService = auditSecurityService;
            _unifiedGroupService = unifiedGroupService;
            _securityGroupsRepository = securityGroupsRepository;
            _taskRepository = taskRepository;
            _pointRolesService = pointRolesService;
            _taskSiteTargetService = taskSiteTargetService;
            _taskService = taskService;
            _taskManagerFactory = taskManagerFactory;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _tenantService = tenantService;
            _reportViewService = reportViewService;
            _subscriptionsRepository = subscriptionsRepository;
            _alertService = alertService;
            _alertHistoryService = alertHistoryService;
            _alertPrincipalService = alertPrincipalService;
            _permissionsReviewPolicyRepository = permissionsReviewPolicyRepository;
            _permissionsReviewPolicyService = permissionsReviewPolicyService;
            _alertFactory = alertFactory;
            _alertContextFactory = alertContextFactory;
            _settingsService = settingsService;
            _principalService = principalService;
            _voyagerServiceClientFactory = voyagerServiceClientFactory;
            _voyagerReportMultiplexingService = voyagerReportMultiplexingService;
            _licensesRepository = licensesRepository;
            _policyEnforcementRepository = policyEnforcementRepository;
            _policyViolationService = policyViolationService;
            _systemPrincipalsService = systemPrincipalsService;
            _globalOptionsService = globalOptionsService;
            _provisioningModule = provisioningModule;
            _approvalsModule = approvalsModule;
            _approvalsAndProvisioningInitializer = approvalsAndProvisioningInitializer;
        }

        /// <summary>
        /// Pairs each ReportTypeEnum key with metadata extracted from the class that serves it. A
        /// new report needs both an Add here and a matching case in reportInstance. Without the
        /// Add, GetReport returns null for that type. Without the case, registration throws
        /// ArgumentOutOfRangeException from reportInstance while extractReportDescription builds
        /// the sample instance.
        /// </summary>
        private static void registerReports()
        {
            /*Sticky Links Report*/
            _reportTypesByType.Add(ReportTypeEnum.StickyLinks, extractReportDescription(typeof(AnonymousLinksReport)));

            /* External Users Report */
            _reportTypesByType.Add(ReportTypeEnum.ExternalUsers, extractReportDescription(typeof(ExternalUsersReport)));
            // The tenant-wide variant is a separate class under its own key. It carries its own
            // descriptor, security attribute and filter settings rather than sharing those of
            // ExternalUsersReport.
            _reportTypesByType.Add(ReportTypeEnum.ExternalUsersTenant, extractReportDescription(typeof(ExternalUsersReportTenant)));

            /* Groups And Teams Report */
            _reportTypesByType.Add(ReportTypeEnum.GroupsDetailsInfo, extractReportDescription(typeof(GroupsDetailsInfoReport)));
            // Each of these five group registrations builds its sample report with a null unified
            // groups repository and a null mapper. Each class's constructor, ReportSettings and
            // GetFilterSettings run at that point and must not dereference those arguments, or the
            // static constructor fails.
            _reportTypesByType.Add(ReportTypeEnum.GroupsOverview, extractReportDescription(typeof(GroupsOverviewReport)));
            _reportTypesByType.Add(ReportTypeEnum.TeamChannels, extractReportDescription(typeof(TeamChannelsReport)));
            _reportTypesByType.Add(ReportTypeEnum.UnifiedGroupMembership, extractReportDescription(typeof(UnifiedGroupMembershipReport)));
            _reportTypesByType.Add(ReportTypeEnum.GroupMemberships, extractReportDescription(typeof(GroupMembershipsReport)));

            /* Permissions Matrix */
            _reportTypesByType.Add(ReportTypeEnum.PermissionsMatrixCompact, extractReportDescription(typeof(PermissionsMatrixCompactReport)));
            // PermissionsReport and PermissionsMatrixCompactReport get different dependency lists
            // in reportInstance. Only the compact matrix takes the ownership flag, which is fixed
            // to true there, and only it receives the sites repository.
            _reportTypesByType.Add(ReportTypeEnum.Permissions, extractReportDescription(typeof(PermissionsReport)));
            _reportTypesByType.Add(ReportTypeEnum.UniquePermissions, extractReportDescription(typeof(UniquePermissionsReport)));

            /* SharePoint Report */
            _reportTypesByType.Add(ReportTypeEnum.ListGeneralInfo, extractReportDescription(typeof(ListGeneralInfo)));
            _reportTypesByType.Add(ReportTypeEnum.ListItemGeneralInfo, extractReportDescription(typeof(ListItemGeneralInfo)));
            _reportTypesByType.Add(ReportTypeEnum.SiteGeneralInfo, extractReportDescription(typeof(SiteGeneralInfo)));
            _reportTypesByType.Add(ReportTypeEnum.WebGeneralInfo, extractReportDescription(typeof(WebGeneralInfo)));

            /* Site Details Report */
            _reportTypesByType.Add(ReportTypeEnum.Content, extractReportDescription(typeof(SiteContentReport)));
            // Registering Content and ContentTreeView goes through resolveVoyagerReportInstance,
            // so the static constructor reads the Voyager option. The control type and filters
            // stored for these keys come from the extended report if an endpoint was enabled at
            // that moment, otherwise from the plain report. They are not refreshed when the option
            // changes. The attributes are always read from the plain class named here.
            _reportTypesByType.Add(ReportTypeEnum.ContentTreeView, extractReportDescription(typeof(TreeSiteContentReport)));
            _reportTypesByType.Add(ReportTypeEnum.SiteStructure, extractReportDescription(typeof(SiteStructureReport)));
            // The SiteSettings key is served by SiteOverviewReport. That report's constructor
            // takes exactly the same dependencies as ApplyPoliciesOnSitesReport.
            _reportTypesByType.Add(ReportTypeEnum.SiteSettings, extractReportDescription(typeof(SiteOverviewReport)));

            /* User Reports */
            _reportTypesByType.Add(ReportTypeEnum.AllUsers, extractReportDescription(typeof(AllUsers)));
            _reportTypesByType.Add(ReportTypeEnum.UserAccess, extractReportDescription(typeof(UserAccessReport)));
            _reportTypesByType.Add(ReportTypeEnum.UserDetails, extractReportDescription(typeof(UserDetailsReport)));
            _reportTypesByType.Add(ReportTypeEnum.UserDetailsInfo, extractReportDescription(typeof(UserDetailsInfoReport)));
            _reportTypesByType.Add(ReportTypeEnum.UserGroupsAndTeams, extractReportDescription(typeof(UserGroupsAndTeamsReport)));
            _reportTypesByType.Add(ReportTypeEnum.UserOneDrive, extractReportDescription(typeof(UserOneDriveReport)));
            // The ListAnalytics key is served by SpObjectAnalyticsReport, which is built with the
            // audit service. Key and class names do not always match, so the descriptor comes from
            // the class attribute, not from the key.
            _reportTypesByType.Add(ReportTypeEnum.ListAnalytics, extractReportDescription(typeof(SpObjectAnalyticsReport)));
            _reportTypesByType.Add(ReportTypeEnum.GroupAnalytics, extractReportDescription(typeof(GroupAnalyticsReport)));

            /* Permission Summary */
            _reportTypesByType.Add(ReportTypeEnum.PermissionsSummary, extractReportDescription(typeof(PermissionsSummaryReport)));

            // SharingLinksTree, UserAnalytic and ExternallySharedContent have no heading of their
            // own here. Their position changes only the order in which the dictionary enumerates
            // its entries.
            _reportTypesByType.Add(ReportTypeEnum.SharingLinksTree, extractReportDescription(typeof(SharingLinksTreeReport)));
            _reportTypesByType.Add(ReportTypeEnum.UserAnalytic, extractReportDescription(typeof(UserAnalyticsReport)));
            _reportTypesByType.Add(ReportTypeEnum.ExternallySharedContent, extractReportDescription(typeof(ExternallySharedContentReport)));

            /* Audit */
            _reportTypesByType.Add(ReportTypeEnum.AuditOverview, extractReportDescription(typeof(AuditOverviewReport)));
            // OrphanedUsersReport sits under the Audit heading, but its constructor receives the
            // report repository and mapper, not the audit service.
            _reportTypesByType.Add(ReportTypeEnum.OrphanedUsers, extractReportDescription(typeof(OrphanedUsersReport)));

            /* Analytics */
            _reportTypesByType.Add(ReportTypeEnum.SitesAnalytics, extractReportDescription(typeof(AllSitesAnalyticsReport)));
            
            /* Actions */
            _reportTypesByType.Add(ReportTypeEnum.ActionsOverview, extractReportDescription(typeof(ActionsOverviewReport)));

            /*Access Overview */
            _reportTypesByType.Add(ReportTypeEnum.UserAccessOverview, extractReportDescription(typeof(UserAccessOverviewReport)));

            /*Orphaned Groups */
            _reportTypesByType.Add(ReportTypeEnum.OrphanedResources, extractReportDescription(typeof(OrphanedResourcesReport)));

            /* SharePointActivity */
            _reportTypesByType.Add(ReportTypeEnum.SitePermissionsActivities, extractReportDescription(typeof(SitePermissionsActivitiesReport)));
            // File and page activities is the one SharePoint activity report that receives the
            // Voyager client factory. The other two receive the unified groups repository instead.
            _reportTypesByType.Add(ReportTypeEnum.FileAndPageActivities, extractReportDescription(typeof(FileAndPageActivitiesReport)));
            _reportTypesByType.Add(ReportTypeEnum.UserActivities, extractReportDescription(typeof(UserActivitiesReport)));

            /* Log */
            _reportTypesByType.Add(ReportTypeEnum.SyncStatus, extractReportDescription(typeof(SyncStatusReport)));

            /* Teams With Private Channels */
            _reportTypesByType.Add(ReportTypeEnum.TeamsWithPrivateChannels, extractReportDescription(typeof(TeamsWithPrivateChannels)));

            /* ChannelInfo */
            _reportTypesByType.Add(ReportTypeEnum.ChannelGeneralInfo, extractReportDescription(typeof(ChannelGeneralInfoReport)));

            /* PrivateChannelsMemberships */
            _reportTypesByType.Add(ReportTypeEnum.PrivateChannelMemberships, extractReportDescription(typeof(PrivateChannelMembershipsReport)));

            /* Collaborators Overview */
            _reportTypesByType.Add(ReportTypeEnum.PointCollaboratorsOverview, extractReportDescription(typeof(PointCollaboratorsOverviewReport)));
            // Both collaborator reports are registered together. Only the details report needs the
            // security context factory and global options; the overview is built from the roles
            // service, the tenant repository and the mapper.
            _reportTypesByType.Add(ReportTypeEnum.PointCollaboratorsDetails, extractReportDescription(typeof(PointCollaboratorsDetailsReport)));

            /* Review Inactive Sites Report */
            _reportTypesByType.Add(ReportTypeEnum.InactiveContent, extractReportDescription(typeof(InactiveContentReport)));

            /* Point Collaborator Reports */
            _reportTypesByType.Add(ReportTypeEnum.PointAdmins, extractReportDescription(typeof(PointAdminsReport)));
            // The admins, viewers and Exchange admins reports share one constructor shape: roles
            // service, tenant repository, principal repository and mapper.
            _reportTypesByType.Add(ReportTypeEnum.PointViewers, extractReportDescription(typeof(PointViewersReport)));
            _reportTypesByType.Add(ReportTypeEnum.PointExchangeAdmins, extractReportDescription(typeof(PointExchangeAdminsReport)));

            //Users With Privileged Access Report
            _reportTypesByType.Add(ReportTypeEnum.UsersWithPrivilegedAccess, extractReportDescription(typeof(UsersWithPrivilegedAccessReport)));
            //Group Access Report 
            _reportTypesByType.Add(ReportTypeEnum.GroupAccess, extractReportDescription(typeof(GroupAccessReport)));
            //Security Group Overview Report
            _reportTypesByType.Add(ReportTypeEnum.SecurityGroupOverview, extractReportDescription(typeof(SecurityGroupOverviewReport)));

            /*Permissions reviews for site*/
            _reportTypesByType.Add(ReportTypeEnum.PermReviewDetailsOwner, extractReportDescription(typeof(PermissionsReviewDetailsOwnerReport)));
            // Several permission review reports mirror a general one. The compact matrix, user
            // access overview and user access variants take the same dependencies as
            // PermissionsMatrixCompactReport, UserAccessOverviewReport and UserAccessReport. The
            // permissions variant adds the sites repository, task repository and review policy
            // service to PermissionsReport's list.
            _reportTypesByType.Add(ReportTypeEnum.PermReviewTaskAdmin, extractReportDescription(typeof(PermissionsOverviewTaskAdminDetailsReport)));
            _reportTypesByType.Add(ReportTypeEnum.PermReviewSiteDetail, extractReportDescription(typeof(PermissionsReviewSiteDetailsReport)));
            _reportTypesByType.Add(ReportTypeEnum.PermReviewGroupMembership, extractReportDescription(typeof(PermissionsReviewGroupMembershipReport)));
            _reportTypesByType.Add(ReportTypeEnum.PermReviewPermissionsMatrixCompact, extractReportDescription(typeof(PermissionsReviewPermissionsMatrixCompactReport)));
            _reportTypesByType.Add(ReportTypeEnum.PermReviewUserAccessOverview, extractReportDescription(typeof(PermissionsReviewUserAccessOverviewReport)));
            _reportTypesByType.Add(ReportTypeEnum.PermReviewUserAccess, extractReportDescription(typeof(PermissionsReviewUserAccessReport)));
            _reportTypesByType.Add(ReportTypeEnum.PermReviewPermissions, extractReportDescription(typeof(PermissionsReviewPermissionsReport)));

            // InactiveSitesSiteDetails is registered beside the permission review keys but served
            // by InactiveContentSiteDetailsReport. With ten arguments it ties
            // AlertHistoryDetailsReport for the longest dependency list in reportInstance.
            _reportTypesByType.Add(ReportTypeEnum.InactiveSitesSiteDetails, extractReportDescription(typeof(InactiveContentSiteDetailsReport)));

            /* Lifecycle Management Governance */
            _reportTypesByType.Add(ReportTypeEnum.AwaitingResponse, extractReportDescription(typeof(AwaitingResponseReport)));
            _reportTypesByType.Add(ReportTypeEnum.HistoryResources, extractReportDescription(typeof(HistoryResourcesReport)));
            _reportTypesByType.Add(ReportTypeEnum.LifecycleManagementDashboardCharts, extractReportDescription(typeof(LifecycleManagementDashboardChartsReport)));
            _reportTypesByType.Add(ReportTypeEnum.LifecycleManagementDashboardStatic, extractReportDescription(typeof(LifecycleManagementDashboardStaticReport)));

            // The targeting preview shares the task site target service and the global options
            // service with InactiveContentReport.
            _reportTypesByType.Add(ReportTypeEnum.InactiveContentTargetingPreview, extractReportDescription(typeof(InactiveContentTargetingPreviewReport)));

            /*Exchange Report */
            _reportTypesByType.Add(ReportTypeEnum.Exchange, extractReportDescription(typeof(ExchangeReport)));

            /*Share Point Groups Report */
            _reportTypesByType.Add(ReportTypeEnum.SharePointGroups, extractReportDescription(typeof(SharePointGroupsReport)));

            /*Action for review report*/
            _reportTypesByType.Add(ReportTypeEnum.PermReviewActionOverview, extractReportDescription(typeof(PermissionsReviewActionOverviewReport)));
            // The governance action overview and the plain action overview both take only the
            // tenant repository, the action logs service and the mapper.
            _reportTypesByType.Add(ReportTypeEnum.PermReviewGovernanceActionOverview, extractReportDescription(typeof(PermissionsReviewGovernanceActionOverviewReport)));

            /*Scheduled Reports*/
            _reportTypesByType.Add(ReportTypeEnum.ScheduledReportsOverview, extractReportDescription(typeof(ScheduledReportsOverviewReport)));

            /*Alerts*/
            _reportTypesByType.Add(ReportTypeEnum.AlertPolicyOverview, extractReportDescription(typeof(AlertPolicyOverviewReport)));
            // PermReviewOverview is registered in the alerts block but served by
            // PermissionsReviewPoliciesOverviewReport. That report is built from the review policy
            // repository, not from any alert service.
            _reportTypesByType.Add(ReportTypeEnum.PermReviewOverview, extractReportDescription(typeof(PermissionsReviewPoliciesOverviewReport)));
            _reportTypesByType.Add(ReportTypeEnum.AlertsHistory, extractReportDescription(typeof(AlertsHistoryReport)));
            _reportTypesByType.Add(ReportTypeEnum.AlertHistoryDetails, extractReportDescription(typeof(AlertHistoryDetailsReport)));
            // The audit variant receives a subset of AlertHistoryDetailsReport's dependencies:
            // tenant repository, audit service, mapper and alert history service.
            _reportTypesByType.Add(ReportTypeEnum.AlertHistoryDetailsAudit, extractReportDescription(typeof(AlertHistoryDetailsAuditReport)));

            // The reviewers-by-sites and reviewers-by-users reports take the same six dependencies
            // in the same order.
            _reportTypesByType.Add(ReportTypeEnum.PermReviewReviewersBySitesReport, extractReportDescription(typeof(PermissionsReviewReviewersBySitesReport)));
            _reportTypesByType.Add(ReportTypeEnum.PermReviewReviewersByUsersReport, extractReportDescription(typeof(PermissionsReviewReviewersByUsersReport)));

            /* Licenses*/
            _reportTypesByType.Add(ReportTypeEnum.LicensesOverview, extractReportDescription(typeof(LicensesOverviewReport)));
            // All four licence reports take the licences repository. UsageByService receives only
            // that and the tenant repository, while the other three also get the settings service.
            _reportTypesByType.Add(ReportTypeEnum.LicensesUsageByService, extractReportDescription(typeof(LicensesUsageByServiceReport)));
            _reportTypesByType.Add(ReportTypeEnum.LicensesDistribution, extractReportDescription(typeof(LicensesDistributionReport)));
            _reportTypesByType.Add(ReportTypeEnum.InactiveLicenses, extractReportDescription(typeof(InactiveLicensesReport)));

            /* Dashboards */
            _reportTypesByType.Add(ReportTypeEnum.DashboardInventory, extractReportDescription(typeof(DashboardInventory)));
            // DashboardUsers needs only the tenant and principal repositories. DashboardInventory
            // is the one dashboard given the tenant service and the report repository.
            _reportTypesByType.Add(ReportTypeEnum.DashboardUsers, extractReportDescription(typeof(DashboardUsers)));
            _reportTypesByType.Add(ReportTypeEnum.DashboardGovernanceInfo, extractReportDescription(typeof(DashboardGovernanceInfo)));
            _reportTypesByType.Add(ReportTypeEnum.DashboardLicensesInfo, extractReportDescription(typeof(DashboardLicensesInfo)));

            /* Voyager */
            _reportTypesByType.Add(ReportTypeEnum.UserActivity, extractReportDescription(typeof(UserActivityReport)));
            // Every Voyager report registered from here through SingleTeamUserActivity receives
            // the Voyager service client factory, except DepartmentFilterReport.
            _reportTypesByType.Add(ReportTypeEnum.DepartmentActivity, extractReportDescription(typeof(DepartmentActivityReport)));
            _reportTypesByType.Add(ReportTypeEnum.PageActivityDashboard, extractReportDescription(typeof(PageActivityDashboardReport)));
            _reportTypesByType.Add(ReportTypeEnum.DocumentActivityDashboard, extractReportDescription(typeof(DocumentActivityDashboardReport)));
            _reportTypesByType.Add(ReportTypeEnum.SharePointAnalyticsDashboard, extractReportDescription(typeof(SharePointAnalyticsDashboardReport)));
            _reportTypesByType.Add(ReportTypeEnum.UserActivityDashboard, extractReportDescription(typeof(UserActivityDashboardReport)));
            _reportTypesByType.Add(ReportTypeEnum.SiteActivityDashboard, extractReportDescription(typeof(SiteActivityDashboardReport)));
            // The four single-object dashboards also receive the multiplexing service, unlike the
            // tenant-wide activity dashboards above them.
            _reportTypesByType.Add(ReportTypeEnum.SiteActivitySingleObjectDashboard, extractReportDescription(typeof(SingleObjectSiteActivityReport)));
            _reportTypesByType.Add(ReportTypeEnum.UserActivitySingleObjectDashboard, extractReportDescription(typeof(SingleObjectUserActivityReport)));
            _reportTypesByType.Add(ReportTypeEnum.DocumentActivitySingleObjectDashboard, extractReportDescription(typeof(SingleObjectDocumentActivityReport)));
            _reportTypesByType.Add(ReportTypeEnum.PageActivitySingleObjectDashboard, extractReportDescription(typeof(SingleObjectPageActivityReport)));
            _reportTypesByType.Add(ReportTypeEnum.MostPopularContent, extractReportDescription(typeof(MostPopularContentReport)));
            _reportTypesByType.Add(ReportTypeEnum.VoyagerActiveUsers, extractReportDescription(typeof(VoyagerActiveUsers)));
            _reportTypesByType.Add(ReportTypeEnum.AdoptionEngagement, extractReportDescription(typeof(AdoptionEngagementReport)));
            _reportTypesByType.Add(ReportTypeEnum.AdoptionEngagementUser, extractReportDescription(typeof(VoyagerAdoptionEngagementUserReport)));
            _reportTypesByType.Add(ReportTypeEnum.AdoptionServices, extractReportDescription(typeof(AdoptionServicesReport)));
            _reportTypesByType.Add(ReportTypeEnum.AdoptionUsers, extractReportDescription(typeof(AdoptionUsageReport)));
            _reportTypesByType.Add(ReportTypeEnum.VoyagerSingleObjectActiveUsers, extractReportDescription(typeof(VoyagerSingleObjectActiveUsers)));

            // The Teams dashboards here differ in what they combine with Voyager data. The general
            // overview also uses the groups and sites repositories, tenant service and global
            // options. Messages and calls take only the principal service and the tenant
            // repository.
            _reportTypesByType.Add(ReportTypeEnum.TeamsDashboardGeneralOverview, extractReportDescription(typeof(TeamsDashboardGeneralOverviewReport)));
            _reportTypesByType.Add(ReportTypeEnum.TeamsDashboardMessages, extractReportDescription(typeof(TeamsDashboardMessagesReport)));
            _reportTypesByType.Add(ReportTypeEnum.TeamsDashboardCalls, extractReportDescription(typeof(TeamsDashboardCallsReport)));
            _reportTypesByType.Add(ReportTypeEnum.UserChatCollaboration, extractReportDescription(typeof(UserChatCollaborationReport)));
            _reportTypesByType.Add(ReportTypeEnum.UserCallCollaboration, extractReportDescription(typeof(UserCallCollaborationReport)));
            _reportTypesByType.Add(ReportTypeEnum.TeamsUsersActivity, extractReportDescription(typeof(TeamsUsersActivityReport)));
            _reportTypesByType.Add(ReportTypeEnum.TeamsActivity, extractReportDescription(typeof(TeamsActivityReport)));
            _reportTypesByType.Add(ReportTypeEnum.TeamsChannelsActivity, extractReportDescription(typeof(TeamsChannelsActivityReport)));
            _reportTypesByType.Add(ReportTypeEnum.UserCollaborationSummary, extractReportDescription(typeof(UserCollaborationSummaryReport)));
            // DepartmentFilterReport is built from the tenant repository, principal repository and
            // mapper only, without any Voyager dependency.
            _reportTypesByType.Add(ReportTypeEnum.DepartmentFilter, extractReportDescription(typeof(DepartmentFilterReport)));
            _reportTypesByType.Add(ReportTypeEnum.ActiveCollaborators, extractReportDescription(typeof(ActiveCollaboratorsReport)));
            _reportTypesByType.Add(ReportTypeEnum.ActiveCallCollaborators, extractReportDescription(typeof(ActiveCallCollaboratorsReport)));
            _reportTypesByType.Add(ReportTypeEnum.ActiveChatCollaborators, extractReportDescription(typeof(ActiveChatCollaboratorsReport)));
            _reportTypesByType.Add(ReportTypeEnum.SingleTeamActivity, extractReportDescription(typeof(SingleTeamActivityReport)));
            _reportTypesByType.Add(ReportTypeEnum.SingleTeamChannelActivity, extractReportDescription(typeof(SingleTeamChannelActivityReport)));
            _reportTypesByType.Add(ReportTypeEnum.SingleTeamUserActivity, extractReportDescription(typeof(SingleTeamUserActivityReport)));

            /* Automated Workflows */
            _reportTypesByType.Add(ReportTypeEnum.AppliedPolicies, extractReportDescription(typeof(AppliedPoliciesReport)));
            // ApplyPoliciesOnSitesReport takes exactly the same dependency list as
            // SiteOverviewReport under the SiteSettings key.
            _reportTypesByType.Add(ReportTypeEnum.ApplyPoliciesOnSites, extractReportDescription(typeof(ApplyPoliciesOnSitesReport)));

            // The details and details-history reports share the tenant repository, the policy
            // enforcement repository and the mapper.
            _reportTypesByType.Add(ReportTypeEnum.PolicyViolationsDetails, extractReportDescription(typeof(PolicyViolationsDetailsReport)));
            _reportTypesByType.Add(ReportTypeEnum.PolicyViolationsDetailsHistory, extractReportDescription(typeof(PolicyViolationsDetailsHistoryReport)));

            // The maximum and minimum group owner policy reports take identical dependency lists.
            _reportTypesByType.Add(ReportTypeEnum.MaxGroupOwnersPolicy, extractReportDescription(typeof(MaxGroupOwnersPolicyReport)));
            _reportTypesByType.Add(ReportTypeEnum.MinGroupOwnersPolicy, extractReportDescription(typeof(MinGroupOwnersPolicyReport)));

            /*Policy Violations */
            _reportTypesByType.Add(ReportTypeEnum.PolicyViolations, extractReportDescription(typeof(PolicyViolationsGovernanceOverviewReport)));
            // The governance overview and history reports take only the tenant repository and the
            // policy enforcement repository, with no mapper.
            _reportTypesByType.Add(ReportTypeEnum.PolicyViolationsHistory, extractReportDescription(typeof(PolicyViolationsGovernanceHistoryReport)));

            /* Orphaned Groups and Teams Reports */
            _reportTypesByType.Add(ReportTypeEnum.OrphanedGroupsAndTeamsPolicyVoting, extractReportDescription(typeof(OrphanedGroupsAndTeamsPolicyVotingReport)));
            // The vote results report is built from the policy violation service and the principal
            // service, not from the enforcement repository used by the voting report.
            _reportTypesByType.Add(ReportTypeEnum.OrphanedGroupsAndTeamsPolicyVoteResults, extractReportDescription(typeof(OrphanedGroupsAndTeamsPolicyVoteResultsReport)));

            /* External Users Expiration Policy Reports */
            _reportTypesByType.Add(ReportTypeEnum.ExternalUsersExpirationPolicyUserDetails, extractReportDescription(typeof(ExternalUsersExpirationPolicyUserDetailsReport)));

            /* Provisioning Reports */
            _reportTypesByType.Add(ReportTypeEnum.ProvisioningTemplates, extractReportDescription(typeof(ProvisioningTemplatesReport)));
            // The requests overview receives the principal repository and mapper, whereas the
            // templates report receives the shared approvals and provisioning initializer.
            _reportTypesByType.Add(ReportTypeEnum.ProvisioningRequestsOverview, extractReportDescription(typeof(ProvisioningRequestsOverviewReport)));

            /* Approvals Reports */
            _reportTypesByType.Add(ReportTypeEnum.ApprovalPolicies, extractReportDescription(typeof(ApprovalPoliciesReport)));
        }

        /// <summary>
        /// reportInstance calls this only for Content and ContentTreeView, both at run time and
        /// during static registration. The option is read on every call, so a change to the Voyager
        /// configuration affects the next report built but not the metadata already in the
        /// registry.
        /// </summary>
        private IReport resolveVoyagerReportInstance(ReportTypeEnum reportType)
        {
            // Reads the stored Voyager configuration each time this method runs. A null result is
            // treated as disabled on the next line.
            VoyagerConfiguration voyagerConfiguration = OptionsRepositoryObsolete.GetOption<VoyagerConfiguration>(OptionIDEnum.VoyagerConfiguration, false);
            // True when at least one entry in EndpointsByTenant is enabled. For example, two
            // tenants with Enabled false and true give true, and the extended reports are built.
            // An empty map gives false, because Any returns false when there are no elements.
            bool voyagerEnabled = voyagerConfiguration != null && voyagerConfiguration.EndpointsByTenant.Any(x => x.Value.Enabled);

            switch (reportType)
            {
                case ReportTypeEnum.Content:
                    if (voyagerEnabled)
                    {
                        // The extended variants take the Voyager client factory first. Their
                        // remaining four arguments match the plain reports in the same order.
                        return new SiteContentExtendedReport(_voyagerServiceClientFactory, _tenantRepository, _mapper, _sharePointObjectsRepository, _sitesRepository);
                    }
                    else
                    {
                        return new SiteContentReport(_tenantRepository, _mapper, _sharePointObjectsRepository, _sitesRepository);
                    }


                case ReportTypeEnum.ContentTreeView:
                    if (voyagerEnabled)
                    {
                        return new TreeSiteContentExtendedReport(_voyagerServiceClientFactory, _tenantRepository, _mapper, _sharePointObjectsRepository, _sitesRepository);
                    }
                    else
                    {
                        return new TreeSiteContentReport(_tenantRepository, _mapper, _sharePointObjectsRepository, _sitesRepository);
                    }
                default:
                    // Any type other than the two handled above ends here; reportInstance never
                    // passes one.
                    throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
            }
        }


        /// <summary>
        /// Builds the registry entry for one report class by combining its attributes with settings
        /// read from a sample instance. The sample comes from a factory with no dependencies and is
        /// used only for reading ReportSettings and GetFilterSettings.
        /// </summary>
        private static RegisteredReportInfo extractReportDescription(Type reportType)
        {
            // Only attributes declared on the class itself count, because inherit is false.
            // FirstOrDefault gives null when the class has none, and that null fails no later than
            // reportDescriptor.ReportType below.
            ReportDescriptorAttribute reportDescriptor = (ReportDescriptorAttribute) reportType.GetCustomAttributes(typeof(ReportDescriptorAttribute), false).FirstOrDefault();
            // The security attribute is optional. Without it FirstOrDefault yields null, and the
            // two security values below become null.
            ReportSecurityAttribute reportSecurity = (ReportSecurityAttribute)reportType.GetCustomAttributes(typeof(ReportSecurityAttribute), false).FirstOrDefault();
            // MapFromReportDescriptor supplies the descriptor-derived fields; the lines below add
            // the security and display settings.
            RegisteredReportInfo reportInfo = RegisteredReportInfo.MapFromReportDescriptor(reportDescriptor);

            // The sample is chosen by the ReportType stored in the attribute, not by the key
            // passed to Add. The settings recorded under a key therefore come from whichever type
            // the attribute names. The as cast yields null for a report that does not derive from
            // ReportBase, and that null then fails when ReportSettings is read.
            ReportBase reportBase = new ReportFactory().reportInstance(reportDescriptor.ReportType) as ReportBase;
            
            // With no security attribute, the null-conditional operator leaves both this value and
            // the next at null.
            reportInfo.RequiredPermissions = reportSecurity?.RequiredPermissions;
            reportInfo.PermissionsOperation = reportSecurity?.PermissionsOperation;
            // Captured once at registration. Later changes in how a report computes its settings
            // or filters do not reach this entry.
            reportInfo.ControlType = reportBase.ReportSettings.ControlType;
            reportInfo.Filters = reportBase.GetFilterSettings();

            return reportInfo;
        }

        /// <summary>
        /// Creates a new report object on each call and keeps no reference to it, handing each
        /// constructor the dependencies it declares. When called on the sample factory from
        /// extractReportDescription, every argument is null.
        /// </summary>
        private IReport reportInstance(ReportTypeEnum reportType)
        {
            switch (reportType)
            {
                case ReportTypeEnum.StickyLinks:
                    // Anonymous links and sharing links tree both read from the report repository
                    // rather than the sites or objects repositories.
                    return new AnonymousLinksReport(_tenantRepository, _reportRepository ,_mapper);

                case ReportTypeEnum.ExternalUsers:
                    return new ExternalUsersReport(_tenantRepository, _principalRepository, _sharePointObjectsRepository, _sitesRepository, _mapper);

                case ReportTypeEnum.ExternalUsersTenant:
                    return new ExternalUsersReportTenant(_tenantRepository, _principalRepository, _mapper);

                case ReportTypeEnum.ExternallySharedContent:
                    // Takes the site service and unified groups repository in addition to the
                    // principal, sites and objects repositories. It is one of four reports here
                    // built with the site service.
                    return new ExternallySharedContentReport(_siteService, _tenantRepository, _principalRepository, _sitesRepository, _sharePointObjectsRepository, _unifiedGroupsRepository, _mapper);

                case ReportTypeEnum.SharingLinksTree:
                    return new SharingLinksTreeReport(_tenantRepository, _reportRepository, _principalRepository, _mapper);

                case ReportTypeEnum.GroupsDetailsInfo:
                    return new GroupsDetailsInfoReport(_tenantRepository, _unifiedGroupsRepository, _sitesRepository, _principalRepository, _mapper);

                case ReportTypeEnum.GroupsOverview:
                    // The groups overview is the only group report here that takes the report view
                    // service.
                    return new GroupsOverviewReport(_tenantRepository, _unifiedGroupsRepository, _reportViewService, _mapper);

                case ReportTypeEnum.TeamChannels:
                    return new TeamChannelsReport(_tenantRepository, _unifiedGroupsRepository, _mapper);

                case ReportTypeEnum.UnifiedGroupMembership:
                    return new UnifiedGroupMembershipReport(_tenantRepository, _unifiedGroupsRepository, _mapper);

                case ReportTypeEnum.GroupMemberships:
                    return new GroupMembershipsReport(_tenantRepository, _unifiedGroupsRepository, _mapper); 

                case ReportTypeEnum.OrphanedResources:
                    return new OrphanedResourcesReport(_tenantRepository, _reportRepository, _sitesRepository, _mapper);

                case ReportTypeEnum.TeamsWithPrivateChannels:
                    return new TeamsWithPrivateChannels(_unifiedGroupService, _tenantRepository, _unifiedGroupsRepository, _mapper);

                case ReportTypeEnum.PrivateChannelMemberships:
                    return new PrivateChannelMembershipsReport(_tenantRepository, _unifiedGroupService, _mapper);
                    
                case ReportTypeEnum.ChannelGeneralInfo:
                    // The channel report is the only Teams channel report built with the audit
                    // service.
                    return new ChannelGeneralInfoReport(_tenantRepository, _sitesRepository, _sharePointObjectsRepository, _unifiedGroupsRepository, _mapper, _auditService);

                case ReportTypeEnum.GroupAccess:
                    return new GroupAccessReport(_tenantRepository, _sitesRepository, _principalRepository, _sharePointObjectsRepository, _securityGroupsRepository, _mapper);

                case ReportTypeEnum.SecurityGroupOverview:
                    return new SecurityGroupOverviewReport(_tenantRepository, _securityGroupsRepository, _mapper);

                case ReportTypeEnum.SharePointGroups:
                    return new SharePointGroupsReport(_tenantRepository, _sitesRepository, _principalRepository, _mapper);

                case ReportTypeEnum.PermissionsMatrixCompact:
                    // The ownership flag is always true in this case; the permission review
                    // variant passes the same literal.
                    bool includeReportOwnership = true;
                    return new PermissionsMatrixCompactReport(_siteService, _tenantRepository, _principalRepository, _sitesRepository, _sharePointObjectsRepository, _unifiedGroupsRepository, _mapper, includeReportOwnership);
                   
                case ReportTypeEnum.Permissions:
                    return new PermissionsReport(_siteService, _tenantRepository, _sharePointObjectsRepository, _unifiedGroupsRepository, _principalRepository,  _mapper);

                case ReportTypeEnum.UniquePermissions:
                    return new UniquePermissionsReport(_tenantRepository, _sharePointObjectsRepository, _sitesRepository, _mapper);
                
                case ReportTypeEnum.UsersWithPrivilegedAccess:
                    return new UsersWithPrivilegedAccessReport(_tenantRepository, _principalRepository, _sitesRepository, _mapper);

                case ReportTypeEnum.ListGeneralInfo:
                    // The list, list item and web general info classes take the same four
                    // repositories in the same order and no mapper; SiteGeneralInfo also takes the
                    // unified groups repository and the mapper.
                    return new ListGeneralInfo(_tenantRepository, _sitesRepository, _sharePointObjectsRepository, _principalRepository);

                case ReportTypeEnum.ListItemGeneralInfo:
                    return new ListItemGeneralInfo(_tenantRepository, _sitesRepository, _sharePointObjectsRepository, _principalRepository);

                case ReportTypeEnum.SiteGeneralInfo:
                    return new SiteGeneralInfo(_tenantRepository, _sitesRepository, _unifiedGroupsRepository, _sharePointObjectsRepository, _principalRepository, _mapper);

                case ReportTypeEnum.WebGeneralInfo:
                    return new WebGeneralInfo(_tenantRepository, _sitesRepository, _sharePointObjectsRepository, _principalRepository);

                // Content and ContentTreeView both defer to resolveVoyagerReportInstance, which
                // picks the extended or plain class from the Voyager option.
                case ReportTypeEnum.Content:
                    return resolveVoyagerReportInstance(reportType);

                case ReportTypeEnum.ContentTreeView:
                    return resolveVoyagerReportInstance(reportType);

                case ReportTypeEnum.SiteStructure:
                    return new SiteStructureReport(_tenantRepository, _mapper, _sharePointObjectsRepository, _sitesRepository);

                case ReportTypeEnum.SiteSettings:
                    // Same argument list as ApplyPoliciesOnSitesReport further down.
                    return new SiteOverviewReport(_tenantRepository, _sitesRepository, _reportViewService, _permissionsReviewPolicyRepository, _policyEnforcementRepository, _mapper);

                case ReportTypeEnum.PermissionsSummary:
                    return new PermissionsSummaryReport(_tenantRepository, _sharePointObjectsRepository, _principalRepository, _reportRepository, _sitesRepository);

                case ReportTypeEnum.UserAccessOverview:
                    // The permission review user access overview receives exactly these arguments
                    // in the same order.
                    return new UserAccessOverviewReport(_tenantRepository, _sitesRepository, _sharePointObjectsRepository, _principalRepository, _unifiedGroupsRepository, _mapper);

                case ReportTypeEnum.InactiveContent:
                    return new InactiveContentReport(_tenantRepository, _sitesRepository, _taskSiteTargetService, _globalOptionsService, _mapper);

                case ReportTypeEnum.AllUsers:
                    // The only report given the system principals service.
                    return new AllUsers(_tenantRepository, _principalRepository, _reportViewService, _systemPrincipalsService);

                case ReportTypeEnum.UserAccess:
                    // PermissionsReviewUserAccessReport is constructed with exactly these
                    // arguments.
                    return new UserAccessReport(_tenantRepository, _sitesRepository, _principalRepository, _sharePointObjectsRepository, _reportRepository,_unifiedGroupsRepository, _mapper);

                case ReportTypeEnum.UserDetails:
                    return new UserDetailsReport(_tenantRepository, _sitesRepository, _principalRepository, _sharePointObjectsRepository, _mapper);
                case ReportTypeEnum.UserDetailsInfo:
                    return new UserDetailsInfoReport(_tenantRepository, _principalRepository, _mapper);
                case ReportTypeEnum.UserGroupsAndTeams:
                    return new UserGroupsAndTeamsReport(_tenantRepository, _principalRepository);

                case ReportTypeEnum.UserOneDrive:
                    return new UserOneDriveReport(_tenantRepository, _principalRepository, _sitesRepository, _sharePointObjectsRepository);

                case ReportTypeEnum.ListAnalytics:
                    // The list analytics and group analytics reports both combine repository data
                    // with the audit service and mapper.
                    return new SpObjectAnalyticsReport(_tenantRepository, _sharePointObjectsRepository, _sitesRepository, _auditService, _mapper);

                case ReportTypeEnum.GroupAnalytics:
                    return new GroupAnalyticsReport(_tenantRepository, _unifiedGroupsRepository, _sitesRepository, _sharePointObjectsRepository, _auditService, _mapper);
                case ReportTypeEnum.UserAnalytic:
                    // Receives the unified groups repository but no mapper, unlike the
                    // neighbouring analytics reports.
                    return new UserAnalyticsReport(_tenantRepository, _principalRepository, _sitesRepository, _auditService, _unifiedGroupsRepository);
                case ReportTypeEnum.OrphanedUsers:
                    return new OrphanedUsersReport(_tenantRepository, _reportRepository, _mapper);

                case ReportTypeEnum.AuditOverview:
                    return new AuditOverviewReport(_tenantRepository, _auditService, _mapper);
                case ReportTypeEnum.SitePermissionsActivities:
                    return new SitePermissionsActivitiesReport(_tenantRepository, _sharePointObjectsRepository, _auditSecurityService, _unifiedGroupsRepository, _auditService, _mapper);
                case ReportTypeEnum.FileAndPageActivities:
                    // Besides the audit services, this report is handed the Voyager client
                    // factory.
                    return new FileAndPageActivitiesReport(_tenantRepository, _sharePointObjectsRepository, _auditSecurityService, _auditService, _voyagerServiceClientFactory, _mapper);
                case ReportTypeEnum.UserActivities:
                    return new UserActivitiesReport(_tenantRepository, _sharePointObjectsRepository, _principalRepository, _auditSecurityService, _unifiedGroupsRepository, _auditService, _sitesRepository, _mapper);

                case ReportTypeEnum.Exchange:
                    return new ExchangeReport(_tenantRepository, _auditService, _mapper);

                case ReportTypeEnum.SitesAnalytics:
                    return new AllSitesAnalyticsReport(_tenantRepository, _analyticsRepository, _mapper);
                case ReportTypeEnum.SyncStatus:
                    // Needs only the tenant repository.
                    return new SyncStatusReport(_tenantRepository);
                case ReportTypeEnum.ActionsOverview:
                    // The actions overview also takes the task repository, which the two
                    // permission review action overviews do not.
                    return new ActionsOverviewReport(_tenantRepository, _actionLogsService, _taskRepository, _mapper);

                case ReportTypeEnum.PointCollaboratorsOverview:
                    return new PointCollaboratorsOverviewReport(_pointRolesService, _tenantRepository, _mapper);
                case ReportTypeEnum.PointCollaboratorsDetails:
                    // The only report given the point security context factory. It also takes the
                    // global options service.
                    return new PointCollaboratorsDetailsReport(_tenantRepository, _sitesRepository, _principalRepository, _pointSecurityContextFactory, _globalOptionsService);

                case ReportTypeEnum.PointAdmins:
                    return new PointAdminsReport(_pointRolesService, _tenantRepository, _principalRepository, _mapper);
                case ReportTypeEnum.PointViewers:
                    return new PointViewersReport(_pointRolesService, _tenantRepository, _principalRepository, _mapper);
                case ReportTypeEnum.PointExchangeAdmins:
                    return new PointExchangeAdminsReport(_pointRolesService, _tenantRepository, _principalRepository, _mapper);
                case ReportTypeEnum.PermReviewDetailsOwner:
                    return new PermissionsReviewDetailsOwnerReport(_tenantRepository, _taskRepository, _principalRepository, _mapper);
                case ReportTypeEnum.PermReviewSiteDetail:
                    return new PermissionsReviewSiteDetailsReport(_tenantRepository, _sitesRepository, _unifiedGroupsRepository, _taskRepository);
                case ReportTypeEnum.PermReviewTaskAdmin:
                    return new PermissionsOverviewTaskAdminDetailsReport(_tenantRepository, _taskRepository, _principalRepository, _mapper);
                case ReportTypeEnum.InactiveSitesSiteDetails:
                    // Ten arguments, tied with AlertHistoryDetailsReport for the longest list in
                    // this switch.
                    return new InactiveContentSiteDetailsReport(_tenantRepository, _sharePointObjectsRepository, _principalRepository, _reportRepository, _sitesRepository, _unifiedGroupsRepository, _taskRepository, _settingsService, _globalOptionsService, _mapper);
                case ReportTypeEnum.InactiveContentTargetingPreview:
                    return new InactiveContentTargetingPreviewReport(_tenantRepository, _taskSiteTargetService, _sitesRepository, _globalOptionsService, _mapper);
                case ReportTypeEnum.PermReviewGroupMembership:
                    return new PermissionsReviewGroupMembershipReport(_tenantRepository, _unifiedGroupsRepository, _auditService, _principalRepository, _taskRepository, _permissionsReviewPolicyService, _mapper);
                case ReportTypeEnum.PermReviewPermissionsMatrixCompact:
                    // The literal true matches the ownership flag used for
                    // PermissionsMatrixCompactReport, and the remaining arguments are the same in
                    // the same order.
                    return new PermissionsReviewPermissionsMatrixCompactReport(_siteService, _tenantRepository, _principalRepository, _sitesRepository, _sharePointObjectsRepository, _unifiedGroupsRepository, _mapper, true);
                case ReportTypeEnum.PermReviewUserAccessOverview:
                    return new PermissionsReviewUserAccessOverviewReport(_tenantRepository, _sitesRepository, _sharePointObjectsRepository, _principalRepository, _unifiedGroupsRepository, _mapper);
                case ReportTypeEnum.PermReviewUserAccess:
                    return new PermissionsReviewUserAccessReport(_tenantRepository, _sitesRepository, _principalRepository, _sharePointObjectsRepository, _reportRepository, _unifiedGroupsRepository, _mapper);
                case ReportTypeEnum.PermReviewPermissions:
                    // Extends PermissionsReport's arguments with the sites repository, task
                    // repository and review policy service; here the sites repository comes
                    // second.
                    return new PermissionsReviewPermissionsReport(_siteService, _sitesRepository, _tenantRepository, _sharePointObjectsRepository, _unifiedGroupsRepository, _principalRepository, _taskRepository, _permissionsReviewPolicyService, _mapper);
                
                case ReportTypeEnum.PermReviewActionOverview:
                    return new PermissionsReviewActionOverviewReport(_tenantRepository,_actionLogsService, _mapper);
                case ReportTypeEnum.PermReviewGovernanceActionOverview:
                    return new PermissionsReviewGovernanceActionOverviewReport(_tenantRepository, _actionLogsService, _mapper);
                case ReportTypeEnum.PermReviewOverview:
                    return new PermissionsReviewPoliciesOverviewReport(_tenantRepository, _permissionsReviewPolicyRepository, _mapper);
                case ReportTypeEnum.PermReviewReviewersBySitesReport:
                    // The reviewers-by-users case below passes the same six arguments in this
                    // order.
                    return new PermissionsReviewReviewersBySitesReport(_tenantRepository, _permissionsReviewPolicyRepository, _mapper, _principalRepository, _pointRolesService, _sitesRepository);
                case ReportTypeEnum.PermReviewReviewersByUsersReport:
                    return new PermissionsReviewReviewersByUsersReport(_tenantRepository, _permissionsReviewPolicyRepository, _mapper, _principalRepository, _pointRolesService, _sitesRepository);
                case ReportTypeEnum.AwaitingResponse:
                    return new AwaitingResponseReport(_tenantRepository, _taskRepository, _principalRepository, _mapper);
                case ReportTypeEnum.HistoryResources:
                    return new HistoryResourcesReport(_tenantRepository, _taskRepository, _principalRepository, _mapper);
                case ReportTypeEnum.LifecycleManagementDashboardCharts:
                    return new LifecycleManagementDashboardChartsReport(_tenantRepository, _taskRepository, _mapper);
                case ReportTypeEnum.LifecycleManagementDashboardStatic:
                    // Unlike the charts report, the static dashboard also takes the sites
                    // repository and global options.
                    return new LifecycleManagementDashboardStaticReport(_tenantRepository, _sitesRepository, _taskRepository, _globalOptionsService, _mapper);

                case ReportTypeEnum.DashboardInventory:
                    return new DashboardInventory(_tenantRepository, _sitesRepository, _tenantService, _mapper, _reportRepository, _globalOptionsService);
                case ReportTypeEnum.DashboardUsers:
                    return new DashboardUsers(_tenantRepository, _principalRepository);
                case ReportTypeEnum.DashboardGovernanceInfo:
                    // The only report given the task manager factory.
                    return new DashboardGovernanceInfo(_tenantRepository, _taskManagerFactory, _sitesRepository, _taskRepository);
                case ReportTypeEnum.DashboardLicensesInfo:
                    return new DashboardLicensesInfo(_tenantRepository, _licensesRepository, _settingsService);

                case ReportTypeEnum.ScheduledReportsOverview:
                    // The only report handed this factory itself as an argument. When the registry
                    // is being filled, it receives the dependency-less sample factory.
                    return new ScheduledReportsOverviewReport(_tenantRepository, _subscriptionsRepository, this, _principalRepository);

                case ReportTypeEnum.AlertPolicyOverview:
                    return new AlertPolicyOverviewReport(_tenantRepository, _alertService, _alertPrincipalService, _mapper);
                case ReportTypeEnum.AlertsHistory:
                    return new AlertsHistoryReport(_tenantRepository, _alertService, _alertHistoryService, _mapper);
                case ReportTypeEnum.AlertHistoryDetails:
                    // Ten arguments, including the alert factory and alert context factory, which
                    // no other report receives.
                    return new AlertHistoryDetailsReport(_tenantRepository, _auditService, _alertService, _alertHistoryService, _alertFactory, _alertContextFactory, _sitesRepository, _unifiedGroupsRepository, _mapper, _sharePointObjectsRepository);
                case ReportTypeEnum.AlertHistoryDetailsAudit:
                    return new AlertHistoryDetailsAuditReport(_tenantRepository, _auditService, _mapper, _alertHistoryService);

                case ReportTypeEnum.LicensesOverview:
                    return new LicensesOverviewReport(_tenantRepository, _licensesRepository, _mapper, _settingsService);
                case ReportTypeEnum.LicensesDistribution:
                    return new LicensesDistributionReport(_tenantRepository, _licensesRepository, _settingsService, _mapper);
                case ReportTypeEnum.LicensesUsageByService:
                    // The licence usage report needs only the tenant and licences repositories.
                    return new LicensesUsageByServiceReport(_tenantRepository, _licensesRepository);
                case ReportTypeEnum.InactiveLicenses:
                    return new InactiveLicensesReport(_tenantRepository, _licensesRepository, _settingsService);

                case ReportTypeEnum.UserActivity:
                    // User and department activity take only the Voyager client factory and the
                    // tenant repository.
                    return new UserActivityReport(_voyagerServiceClientFactory, _tenantRepository);
                case ReportTypeEnum.DepartmentActivity:
                    return new DepartmentActivityReport(_voyagerServiceClientFactory, _tenantRepository);
                case ReportTypeEnum.PageActivityDashboard:
                    return new PageActivityDashboardReport(_voyagerServiceClientFactory, _tenantRepository, _sitesRepository, _sharePointObjectsRepository, _mapper);
                case ReportTypeEnum.DocumentActivityDashboard:
                    return new DocumentActivityDashboardReport(_voyagerServiceClientFactory, _tenantRepository, _sitesRepository, _sharePointObjectsRepository, _principalService, _tenantService, _mapper);
                case ReportTypeEnum.UserActivityDashboard:
                    return new UserActivityDashboardReport(_voyagerServiceClientFactory, _tenantRepository, _sitesRepository, _principalService, _tenantService, _mapper);
                case ReportTypeEnum.SharePointAnalyticsDashboard:
                    return new SharePointAnalyticsDashboardReport(_voyagerServiceClientFactory, _tenantRepository);
                case ReportTypeEnum.SiteActivityDashboard:
                    return new SiteActivityDashboardReport(_voyagerServiceClientFactory, _tenantRepository, _sitesRepository, _mapper);
                case ReportTypeEnum.MostPopularContent:
                    return new MostPopularContentReport(_sitesRepository, _sharePointObjectsRepository, _voyagerServiceClientFactory, _tenantRepository);
                case ReportTypeEnum.SiteActivitySingleObjectDashboard:
                    // The single-object dashboards add the multiplexing service to the Voyager
                    // client factory, tenant repository and SharePoint repositories.
                    return new SingleObjectSiteActivityReport(_voyagerServiceClientFactory, _tenantRepository, _voyagerReportMultiplexingService, _sitesRepository, _sharePointObjectsRepository, _mapper);
                case ReportTypeEnum.UserActivitySingleObjectDashboard:
                    return new SingleObjectUserActivityReport(_voyagerServiceClientFactory, _tenantRepository, _voyagerReportMultiplexingService, _sitesRepository, _sharePointObjectsRepository, _tenantService, _principalService, _mapper);
                case ReportTypeEnum.DocumentActivitySingleObjectDashboard:
                    return new SingleObjectDocumentActivityReport(_voyagerServiceClientFactory, _tenantRepository, _voyagerReportMultiplexingService, _sitesRepository, _sharePointObjectsRepository, _mapper);
                case ReportTypeEnum.PageActivitySingleObjectDashboard:
                    return new SingleObjectPageActivityReport(_voyagerServiceClientFactory, _tenantRepository, _voyagerReportMultiplexingService, _sitesRepository, _sharePointObjectsRepository, _mapper);
                case ReportTypeEnum.VoyagerActiveUsers:
                    return new VoyagerActiveUsers(_voyagerServiceClientFactory, _tenantRepository, _principalService, _sitesRepository, _sharePointObjectsRepository, _principalRepository);
                case ReportTypeEnum.VoyagerSingleObjectActiveUsers:
                    return new VoyagerSingleObjectActiveUsers(_voyagerServiceClientFactory, _tenantRepository, _principalService, _sitesRepository, _sharePointObjectsRepository, _principalRepository);
                case ReportTypeEnum.TeamsDashboardGeneralOverview:
                    // Seven arguments, the longest list among the Teams dashboards.
                    return new TeamsDashboardGeneralOverviewReport(_voyagerServiceClientFactory, _tenantRepository, _unifiedGroupsRepository, _sitesRepository, _tenantService, _globalOptionsService, _mapper);

                case ReportTypeEnum.TeamsDashboardMessages:
                    return new TeamsDashboardMessagesReport(_voyagerServiceClientFactory, _principalService, _tenantRepository);
                case ReportTypeEnum.TeamsDashboardCalls:
                    return new TeamsDashboardCallsReport(_voyagerServiceClientFactory, _principalService, _tenantRepository);
                case ReportTypeEnum.UserCallCollaboration:
                    // The chat, call and active collaborator reports share one shape: client
                    // factory, multiplexing service, tenant repository, principal repository and
                    // mapper.
                    return new UserCallCollaborationReport(_voyagerServiceClientFactory, _voyagerReportMultiplexingService, _tenantRepository, _principalRepository, _mapper);
                case ReportTypeEnum.UserChatCollaboration:
                    return new UserChatCollaborationReport(_voyagerServiceClientFactory, _voyagerReportMultiplexingService, _tenantRepository, _principalRepository, _mapper);
                case ReportTypeEnum.TeamsUsersActivity:
                    return new TeamsUsersActivityReport(_voyagerServiceClientFactory, _principalService, _tenantRepository);
                case ReportTypeEnum.TeamsActivity:
                    return new TeamsActivityReport(_voyagerServiceClientFactory, _tenantRepository, _unifiedGroupsRepository, _mapper);
                case ReportTypeEnum.TeamsChannelsActivity:
                    return new TeamsChannelsActivityReport(_voyagerServiceClientFactory, _tenantRepository, _unifiedGroupsRepository, _mapper);
                case ReportTypeEnum.UserCollaborationSummary:
                    return new UserCollaborationSummaryReport(_voyagerServiceClientFactory, _voyagerReportMultiplexingService, _tenantRepository, _tenantService, _principalService, _principalRepository, _mapper);
                case ReportTypeEnum.ActiveCollaborators:
                    return new ActiveCollaboratorsReport(_voyagerServiceClientFactory, _voyagerReportMultiplexingService, _tenantRepository, _principalRepository, _mapper);
                case ReportTypeEnum.ActiveCallCollaborators:
                    return new ActiveCallCollaboratorsReport(_voyagerServiceClientFactory, _voyagerReportMultiplexingService, _tenantRepository, _principalRepository, _mapper);
                case ReportTypeEnum.ActiveChatCollaborators:
                    return new ActiveChatCollaboratorsReport(_voyagerServiceClientFactory, _voyagerReportMultiplexingService, _tenantRepository, _principalRepository, _mapper);
                case ReportTypeEnum.DepartmentFilter:
                    // Listed among the Voyager reports but built without the Voyager client
                    // factory.
                    return new DepartmentFilterReport(_tenantRepository, _principalRepository, _mapper);

                case ReportTypeEnum.AdoptionEngagement:
                    // The four adoption reports take the same four dependencies in the same order.
                    return new AdoptionEngagementReport(_voyagerServiceClientFactory, _licensesRepository, _principalRepository, _tenantRepository);
                case ReportTypeEnum.AdoptionEngagementUser:
                    return new VoyagerAdoptionEngagementUserReport(_voyagerServiceClientFactory, _licensesRepository, _principalRepository, _tenantRepository);
                case ReportTypeEnum.AdoptionServices:
                    return new AdoptionServicesReport(_voyagerServiceClientFactory, _licensesRepository, _principalRepository, _tenantRepository);
                case ReportTypeEnum.AdoptionUsers:
                    return new AdoptionUsageReport(_voyagerServiceClientFactory, _licensesRepository, _principalRepository, _tenantRepository);
                case ReportTypeEnum.SingleTeamActivity:
                    // The three single-team reports take identical argument lists.
                    return new SingleTeamActivityReport(_voyagerServiceClientFactory, _tenantRepository, _tenantService, _principalService, _sitesRepository, _unifiedGroupsRepository, _mapper);
                case ReportTypeEnum.SingleTeamChannelActivity:
                    return new SingleTeamChannelActivityReport(_voyagerServiceClientFactory, _tenantRepository, _tenantService, _principalService, _sitesRepository, _unifiedGroupsRepository, _mapper);
                case ReportTypeEnum.SingleTeamUserActivity:
                    return new SingleTeamUserActivityReport(_voyagerServiceClientFactory, _tenantRepository, _tenantService, _principalService, _sitesRepository, _unifiedGroupsRepository, _mapper);

                case ReportTypeEnum.AppliedPolicies:
                    // Applied policies pairs the enforcement repository with the permissions
                    // review policy service.
                    return new AppliedPoliciesReport(_tenantRepository, _policyEnforcementRepository, _permissionsReviewPolicyService, _mapper);

                case ReportTypeEnum.MaxGroupOwnersPolicy:
                    return new MaxGroupOwnersPolicyReport(_tenantRepository, _unifiedGroupsRepository, _policyEnforcementRepository, _mapper);
                case ReportTypeEnum.ApplyPoliciesOnSites:
                    return new ApplyPoliciesOnSitesReport(_tenantRepository, _sitesRepository, _reportViewService, _permissionsReviewPolicyRepository, _policyEnforcementRepository, _mapper);
                case ReportTypeEnum.MinGroupOwnersPolicy:
                    return new MinGroupOwnersPolicyReport(_tenantRepository, _unifiedGroupsRepository, _policyEnforcementRepository, _mapper);

                case ReportTypeEnum.PolicyViolations:
                    // The governance overview and history reports take only the tenant repository
                    // and the enforcement repository.
                    return new PolicyViolationsGovernanceOverviewReport(_tenantRepository, _policyEnforcementRepository);
                case ReportTypeEnum.PolicyViolationsHistory:
                    return new PolicyViolationsGovernanceHistoryReport(_tenantRepository, _policyEnforcementRepository);
                case ReportTypeEnum.OrphanedGroupsAndTeamsPolicyVoting:
                    return new OrphanedGroupsAndTeamsPolicyVotingReport(_tenantRepository, _unifiedGroupsRepository, _policyEnforcementRepository, _mapper);
                case ReportTypeEnum.OrphanedGroupsAndTeamsPolicyVoteResults:
                    // Built from the policy violation service and principal service, with no
                    // enforcement repository.
                    return new OrphanedGroupsAndTeamsPolicyVoteResultsReport(_tenantRepository, _policyViolationService, _principalService);
                case ReportTypeEnum.PolicyViolationsDetails:
                    return new PolicyViolationsDetailsReport(_tenantRepository, _policyEnforcementRepository, _mapper);
                case ReportTypeEnum.PolicyViolationsDetailsHistory:
                    return new PolicyViolationsDetailsHistoryReport(_tenantRepository, _policyEnforcementRepository, _mapper);
                case ReportTypeEnum.ExternalUsersExpirationPolicyUserDetails:
                    return new ExternalUsersExpirationPolicyUserDetailsReport(_tenantRepository, _principalRepository, _policyEnforcementRepository, _mapper);


                case ReportTypeEnum.ProvisioningTemplates:
                    // Shares the approvals and provisioning initializer with
                    // ApprovalPoliciesReport below.
                    return new ProvisioningTemplatesReport(_tenantRepository, _provisioningModule, _approvalsAndProvisioningInitializer);
                case ReportTypeEnum.ProvisioningRequestsOverview:
                    return new ProvisioningRequestsOverviewReport(_tenantRepository, _provisioningModule, _principalRepository, _mapper);

                case ReportTypeEnum.ApprovalPolicies:
                    // Pairs the approvals module with the same initializer given to the
                    // provisioning templates report.
                    return new ApprovalPoliciesReport(_tenantRepository, _approvalsModule, _approvalsAndProvisioningInitializer);
                default:
                    // A type without a case here ends in this ArgumentOutOfRangeException, whether
                    // it is reached during registration or from GetReport.
                    throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
            }
        }

        /// <summary>
        /// Returns null rather than throwing for a type missing from the registry, and a newly
        /// built report otherwise.
        /// </summary>
        public IReport GetReport(ReportTypeEnum reportType)
        {
            // This registry check gates construction, so a case in reportInstance with no matching
            // Add is never reached through this method.
            if (!_reportTypesByType.ContainsKey(reportType))
            {
                return null;
            }

            return reportInstance(reportType); 
        }

        /// <summary>
        /// Copies the registry values into a new list, so a caller can add or remove items without
        /// touching the shared dictionary. The order follows Dictionary enumeration. In practice
        /// that matches the Add order in registerReports for a dictionary with no removals, but
        /// Dictionary does not guarantee it.
        /// </summary>
        public List<RegisteredReportInfo> GetFlatRegisteredReportInfos()
        {
            return _reportTypesByType.Values.ToList();
        }

        public RegisteredReportInfo GetRegisteredReportInfo(ReportTypeEnum reportType)
        {
            // When the type is not registered, TryGetValue leaves reportInfo at its default, which
            // is null for a class, so unknown types give no exception.
            _reportTypesByType.TryGetValue(reportType, out RegisteredReportInfo reportInfo);

            return reportInfo;
        }
    }
}

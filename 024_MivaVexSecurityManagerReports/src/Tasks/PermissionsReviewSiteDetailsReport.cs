/*
 * Builds the dashboard model for one site in an access review: basic site facts, its
 * administrators or group owners, the review's collaborators and the most recent completed review.
 * loadDataInternal resolves the site, tenant and review ids from the current filters and checks
 * the site and group against the caller's permissions. It then gathers admins and reviewers from
 * the repositories and hands everything to createViewModel. createViewModel maps the records and
 * derives fields such as last activity and fallback reviewer roles.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.CustomModels;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Tasks
{
    [ReportDescriptor(ReportTypeEnum.PermissionsReview_SiteDetails, "Access Review Site Details")]
    public class PermissionsReviewSiteDetailsReport : ReportBase<PermissionsReviewSiteDetailsViewModel, PermissionsReviewSiteDetailsViewModel>
    {
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ITaskRepository _taskRepository;
        private readonly ISitesRepository _sitesRepository;

        public PermissionsReviewSiteDetailsReport(ITenantRepository tenantRepository, ISitesRepository sitesRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository, ITaskRepository taskRepository) : base(tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _taskRepository = taskRepository;

            // Marks the report to render as a dashboard control.
            ReportSettings.ControlType = ReportControlTypeEnum.Dashboard;
        }

        protected override async Task<PermissionsReviewSiteDetailsViewModel> loadDataInternal()
        {
            // Each filter is read by its first value; an unset filter yields 0.
            var siteId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter).FirstOrDefault();
            var tenantId =
                _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var permissionsReviewId =
                _currentFilters.GetFilterValue<int>(BuiltinFilters.PermissionsReviewFilter).FirstOrDefault();

            // Restricts the site to those the current user may see; with no permission the lookup
            // returns no site and siteDetails is null, in which case an empty model is returned.
            var filteredSitePermissions = _securityContext.GetSitePermissions(tenantId)
                .IntersectWith(new List<int>() { siteId });

            var siteDetails = (await _sitesRepository.GetAllSiteInfosAsync(tenantId, filteredSitePermissions, cancellationToken:_cancellationToken)).FirstOrDefault();
            if (siteDetails == null)
            {
                return new PermissionsReviewSiteDetailsViewModel();
            }

            // Group permissions are checked only for sites with a group id. For other sites this
            // stays null, which routes the admin lookup to site collection administrators.
            var filteredGroupPermissions =siteDetails.GroupDatabaseId != null? _securityContext.GetGroupPermissions(tenantId)
                .IntersectWith(new[] { siteDetails.GroupDatabaseId.Value }) : null;

            IEnumerable<PermissionsReviewerUserViewModel> admins;
            // Unified-group sites with a group id report the group's owners as admins with role
            // GroupOwner; other sites list their site collection administrators.
            if (siteDetails.SiteType.IsUnifiedGroup() && filteredGroupPermissions != null)
            {
                var members =
                    await _unifiedGroupsRepository.GetUnifiedGroupMembershipsAsync(tenantId,
                        filteredGroupPermissions, _cancellationToken);

                // This Select is deferred: the query runs only when SiteAdmins is enumerated,
                // because createViewModel passes it through without materializing it.
                admins = members.Where(p => p.IsOwner).Select(p => new PermissionsReviewerUserViewModel()
                {
                    DatabaseId = p.PrincipalId,
                    PrincipalType = PrincipalTypeEnum.User,
                    IsDeleted = p.IsDeleted,
                    SignInEnabled = p.AccountEnabled,
                    Name = p.DisplayName,
                    RoleType = UserReviewerRoleTypeEnum.GroupOwner
                });
            }
            else
            {
                var adminsPrincipals = await _sitesRepository.GetAdministrators(tenantId, new FilterValue<int>(siteId), null, _cancellationToken);
                // Principals with AdminTypeEnum.None are excluded, and all listed admins are
                // tagged SiteCollectionAdministrator.
                admins = adminsPrincipals.Where(p => p.AdminType!= AdminTypeEnum.None).Select(p => new PermissionsReviewerUserViewModel()
                {
                    DatabaseId = p.PrincipalID,
                    PrincipalType = p.PrincipalType,
                    IsDeleted = p.IsDeleted,
                    SignInEnabled = p.AccountEnabled,
                    Name = p.DisplayName,
                    RoleType = UserReviewerRoleTypeEnum.SiteCollectionAdministrator
                });
            }

            // These two queries are started without being awaited, so they run while the group
            // record is fetched. WhenAll below joins them before their results are read.
            var reviewersTask = _taskRepository.GetCollaboratorsOnSitePermissionsReview(permissionsReviewId, siteId);
            var lastSiteReviewTask = _taskRepository.GetLatestCompletedPermissionsReviewForSite(siteId);
            UnifiedGroupData groupData = null;
            // Group description and privacy come only from a linked group; otherwise groupData
            // stays null and those model fields stay null.
            if (siteDetails.GroupDatabaseId.HasValue)
            {
                groupData = await _unifiedGroupsRepository.GetUnifiedGroupByIdAsync(siteDetails.GroupDatabaseId.Value,
                    _cancellationToken);
            }

            await Task.WhenAll(reviewersTask, lastSiteReviewTask);

            return createViewModel(reviewersTask.Result, admins, siteDetails, groupData, lastSiteReviewTask.Result);
        }

        private PermissionsReviewSiteDetailsViewModel createViewModel(
            IEnumerable<PrincipalInfoWithRoleType> reviewers,
            IEnumerable<PermissionsReviewerUserViewModel> admins, SiteInfo siteInfo,
            UnifiedGroupData groupData, LatestCompletedPermissionsReviewDetailsDTO lastSiteReview)
        {
            // A reviewer with no stored role gets one from the site type: GroupOwner for
            // unified-group sites, SiteCollectionAdministrator otherwise.
            var reviewersModels = reviewers.Select(p => new PermissionsReviewerUserViewModel()
            {
                DatabaseId = p.PrincipalID,
                PrincipalType = p.PrincipalType,
                IsDeleted = p.IsDeleted,
                SignInEnabled = p.AccountEnabled,
                Name = p.DisplayName,
                RoleType = p.RoleType ?? (siteInfo.SiteType.IsUnifiedGroup()
                    ? UserReviewerRoleTypeEnum.GroupOwner
                    : UserReviewerRoleTypeEnum.SiteCollectionAdministrator)
            });

            // Last activity is the latest of the four workload timestamps, as computed by
            // DateTimeUtils.MaxOrNull.
            var lastActivity = DateTimeUtils.MaxOrNull(
                siteInfo.SharePointLastActivity,
                siteInfo.ExchangeLastActivity,
                siteInfo.TeamsLastActivity, 
                siteInfo.YammerLastActivity
            );
            // Reviewer models are materialized with ToList, while SiteAdmins keeps the lazy query.
            // The last-review fields are null when no completed review was found for the site.
            return new PermissionsReviewSiteDetailsViewModel()
            {
                SiteAdmins = admins,
                TaskRecipients = reviewersModels.ToList(),
                Url = siteInfo.Url,
                RelativeUrl = UrlUtilities.GetRelativeUrl(siteInfo.Url),
                SiteName = siteInfo.SiteName,
                SiteType = siteInfo.SiteType,
                SiteTemplate = siteInfo.Template,
                SiteCreatedOn = siteInfo.TimeCreated,
                ExternalSharingCapability = siteInfo.ExternalSharingCapability,
                LastActivity = lastActivity,
                Description = groupData?.Description,
                Privacy = groupData?.Visibility,
                LastReviewComment = lastSiteReview?.Comment,
                LastReviewTime =  lastSiteReview?.CompletedDate,
                LastReviewedBy = lastSiteReview?.DisplayName
            };
        }
    }
}

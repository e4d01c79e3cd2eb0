/*
 * Decides whether a site's permissions have changed since its last permissions review by searching
 * the audit log. The first overload loads the site, limited to what the caller may see, along with
 * its connected group if it has one, and hands both to the second overload. That overload asks the
 * task repository for the last review's start time and returns early when there is none. Otherwise
 * it builds an audit query over security operations for that site and group, from that time up to
 * now, and any matching audit row counts as a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Filters.DTOs;

namespace MivaVex.SecurityManager.Business.Tasks
{
    public class PermissionsReviewAuditService : IPermissionsReviewAuditService
    {
        private readonly IAuditService _auditService;
        private readonly ITaskRepository _taskRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly ITenantRepository _tenantRepository;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;

        public PermissionsReviewAuditService(ITenantRepository tenantRepository,
         ISitesRepository sitesRepository, IUnifiedGroupsRepository unifiedGroupsRepository,
         IAuditService auditService, ITaskRepository taskRepository)
        {
            _tenantRepository = tenantRepository;
            _sitesRepository = sitesRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _auditService = auditService;
            _taskRepository = taskRepository;
        }

        public async Task<PermissionsChangesDetectionDTO> GetSiteChangesSinceLastReview(int tenantId, int siteId,
         int permissionsReviewId, IPointSecurityContext pointSecurityContext)
        {
            // Narrowing the caller's site permissions to this single id means the repository
            // returns at most this site, and only if the caller may see it.
            var securityContext = pointSecurityContext.GetSitePermissions(tenantId)
                .IntersectWith(new[] { siteId });

            var siteInfos = await _sitesRepository.GetAllSiteInfosAsync(tenantId, securityContext);

            var site = siteInfos.FirstOrDefault();
            
            UnifiedGroupData groupData = null;

            if (site.GroupDatabaseId.HasValue)
            {
                // Only a site tied to a group needs the group record; otherwise groupData stays
                // null and the query is built with an empty group list.
                groupData = await _unifiedGroupsRepository.GetUnifiedGroupByIdAsync(site.GroupDatabaseId.Value);
            }

            return await GetSiteChangesSinceLastReview(tenantId, permissionsReviewId, groupData, site);
        }

        public async Task<PermissionsChangesDetectionDTO> GetSiteChangesSinceLastReview(int tenantId,
            int permissionsReviewId, UnifiedGroupData groupData, SiteInfo siteInfo)
        {
            TenantInfo tenant = _tenantRepository.GetTenantById(tenantId);

            LastPermissionReviewForSite lastReview = await _taskRepository.GetLastPermissionsReviewForSite(siteInfo.DatabaseId,
                permissionsReviewId);

            // With no start time to search from, no audit query is run and no changes are
            // reported, but IsFirstReview is still passed through.
            if (!lastReview.ReviewPermissionsFrom.HasValue)
            {
                return new PermissionsChangesDetectionDTO()
                {
                    AreChangesDetected = false,
                    IsFirstReview = lastReview.IsFirstReview
                };
            }

            DateFilterDTO dateFilter = new DateFilterDTO
            {
                SelectedDatePeriodEnum = Base.Enums.DatePeriodEnum.Custom,
                From = lastReview.ReviewPermissionsFrom.Value,
                To = DateTime.UtcNow
            };

            // Only operations configured with the Security type are searched, so audit entries of
            // other operation types never count as changes.
            var permissionSettingAudits = ManagementConfigurationCache.Instance.OperationConfigurationDictionary.Values.Where(
                x => x.OperationType == ManagementConfigurationOperationTypeEnum.Security).Select(x => x.Name);

            var groups = groupData == null ? new List<UnifiedGroupData>() : new List<UnifiedGroupData>() { groupData };

            var query = QueryDataMapper.MapSiteQueryParams(tenant.TenantId, new List<SiteInfo>() { siteInfo },
                permissionSettingAudits, dateFilter, groups, null);

            var auditDataDTOs = _auditService.GetAuditReportData(query, System.Threading.CancellationToken.None, 1, false,
                Base.Enums.Audit.FieldSelectorTypeEnum.Main);

            // Only whether any audit row came back matters here; ChangesDetectedFrom reports the
            // review start time used as the search's lower bound.
            return new PermissionsChangesDetectionDTO()
            {
                AreChangesDetected = auditDataDTOs.Count > 0,
                ChangesDetectedFrom = dateFilter.From,
                IsFirstReview = lastReview.IsFirstReview
            };
        }
    }
}

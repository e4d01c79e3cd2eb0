/*
 * Builds a single-user activity summary for one tenant. It reads the tenant and user from the
 * filters, checks the user against the caller's subordinates, and queries the audit service for
 * that user's all-time audit entries. When the caller lacks global read access, the query is
 * narrowed to the sites the caller may see and to the unified groups connected to those sites. The
 * entries are then tallied into distinct counts of files shared, viewed and edited, plus a
 * per-event count of uploads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Audit;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.UserReports
{
    /// <summary>
    /// Widget-style report for one tenant and one principal, both taken from the filters registered
    /// in the constructor.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.UserAnalytics, "User analytics")]
    public class UserAnalyticsReport : ReportBase<UserAnalyticsData, UserAnalyticsData>
    {
        private readonly IPrincipalRepository _principalRepository;
        private readonly IAuditService _auditService;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ISitesRepository _sitesRepository;
        public UserAnalyticsReport(ITenantRepository tenantRepository, IPrincipalRepository principalRepository, ISitesRepository sitesRepository, 
            IAuditService auditService, IUnifiedGroupsRepository unifiedGroupsRepository) : base(tenantRepository)
        {
            _principalRepository = principalRepository;
            _auditService = auditService;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _sitesRepository = sitesRepository;
            // The tenant and principal filters supply the two values loadDataInternal reads, and
            // it uses only the first value of each.
            registerFilter(Business.Filters.BuiltinFilters.TenantsFilter);
            registerFilter(Business.Filters.BuiltinFilters.PrincipalsFilter);
            this.ReportSettings.ControlType = ReportControlTypeEnum.WidgetLike;
        }

        protected override async Task<UserAnalyticsData> loadDataInternal()
        {
            // FirstOrDefault takes only the first selected tenant; with nothing selected the id is
            // 0, and the same holds for the user id below.
            var tenantId = _currentFilters.GetFilterValue<int>(Business.Filters.BuiltinFilters.TenantsFilter).FirstOrDefault();
            var userId = _currentFilters.GetFilterValue<int>(Business.Filters.BuiltinFilters.PrincipalsFilter).FirstOrDefault();

            var tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);


            // Intersecting the caller's subordinates with the single requested id leaves at most
            // that id, so a user outside the caller's scope is not passed to the details lookup.
            var allowedUsers = (_securityContext.GetSubordinates(tenantId)).IntersectWith(new List<int>{ userId });

            var user = (await _principalRepository.GetAllUsersDetails(tenantId, allowedUsers, _cancellationToken, true)).FirstOrDefault(p => p.PrincipalID == userId);

            // Null rather than an empty data object is returned when the user was not found or is
            // not visible to the caller.
            if (user == null)
            {
                return null;
            }

            // Both stay null for callers with global read access, so no site or group restriction
            // is passed into the query mapping.
            IEnumerable<UnifiedGroupData> unifiedGroups = null;
            IEnumerable<string> siteGuids = null;

            if (!this._securityContext.GetBasePermissions(tenantId).HasGlobalReadAccess)
            {
                var sites = await _sitesRepository.GetAllSiteInfosAsync(tenantId, _securityContext.GetSitePermissions(tenantId));
                siteGuids = sites.Select(x => x.Guid.ToString());
                unifiedGroups = await _unifiedGroupsRepository.GetUnifiedGroupByConnectedSiteIdAsync(sites.Select(x => x.DatabaseId));
            }

            // Audit entries are matched by login name; for an external user with an e-mail, the
            // e-mail is added as a second match value.
            var filters = new List<String> { user.Name };
            if (user.IsExternalUser && !string.IsNullOrEmpty(user.Email))
            {
                filters.Add(user.Email);
            }

            // AllTime makes the counts cover the whole audit history rather than a recent window.
            var date = new DateFilterDTO(DatePeriodEnum.AllTime);

            var output = new UserAnalyticsData();
            const int itemSize = 100000;

            var queryParams = QueryDataMapper.MapPrincipalQueryParams(tenantGuid, filters, null, date, siteGuids, null, unifiedGroups);

            var allUsersActivity = _auditService.GetAuditReportData<BaseQueryableProperties>(queryParams, _cancellationToken, itemSize, fieldSelectorType: FieldSelectorTypeEnum.FullData);

            var filesViewedSet = new HashSet<string>();
            var filesSharedSet = new HashSet<string>();
            var filesModifiedSet = new HashSet<string>();

            // Sharing, viewing and editing are counted by distinct object id, so a file viewed ten
            // times counts once. Uploads are counted per event, so two uploads of the same file
            // count twice. Every other operation is ignored.
            allUsersActivity.ForEach(a =>
            {
                switch (a.OperationOriginal)
                {
                    case "SharingSet":
                        filesSharedSet.Add(a.ObjectId);
                        break;
                    case "FileAccessed":
                        filesViewedSet.Add(a.ObjectId);
                        break;
                    case "FileUploaded":
                        output.FilesCreated++;
                        break;
                    case "FileModified":
                        filesModifiedSet.Add(a.ObjectId);
                        break;
                }
            });

            output.FilesShared = filesSharedSet.Count;
            output.FilesViewed = filesViewedSet.Count;
            output.FilesEdited = filesModifiedSet.Count;

            return output;
        }
    }
}

/*
 * Builds the analytics detail view for one group by following the group to its connected site
 * collection. loadDataInternal reads the tenant and group from the filters, then the connected
 * site within the caller's site permissions, then that site's SharePoint object. It fetches audit
 * analytics for that object and maps them to AnalyticsViewModel. Site-level storage, per-service
 * activity, file count and the tenant's Teams chat flag are then copied onto the result. Any
 * missing link in that chain yields null instead of a model.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.GroupsAndTeamsReports
{
    [ReportDescriptor(ReportTypeEnum.GroupAnalytics, "Group analytics", "")]
    public class GroupAnalyticsReport : ReportBase<AnalyticsViewModel, AnalyticsViewModel>
    {

        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly IAuditService _auditService;
        private readonly IMapper _mapper;

        public GroupAnalyticsReport(ITenantRepository tenantRepository, IUnifiedGroupsRepository unifiedGroupsRepository, ISitesRepository sitesRepository,ISharePointObjectsRepository sharePointObjectsRepository,IAuditService auditService,IMapper mapper) : base(
            tenantRepository)
        {
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _sitesRepository = sitesRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _auditService = auditService;
            _mapper = mapper;

            // Both filters must be registered here because loadDataInternal reads its tenant and
            // group IDs from them.
            registerFilter(BuiltinFilters.TenantsFilter);
            registerFilter(BuiltinFilters.GroupsFilter);

            ReportSettings.ControlType = ReportControlTypeEnum.AnalyticsDetail;

        }

        protected override async Task<AnalyticsViewModel> loadDataInternal()
        {
            // FirstOrDefault takes only the first selected tenant; with no selection the ID is 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            
            // As with the tenant, only the first selected group is used, and no selection yields
            // 0.
            var unifiedGroupId = _currentFilters.GetFilterValue<int>(BuiltinFilters.GroupsFilter).FirstOrDefault();

            var tenantInfo = _tenantRepository.GetTenantById(tenantId);

            var groupInfo = await _unifiedGroupsRepository.GetUnifiedGroupByIdAsync(unifiedGroupId, _cancellationToken);

            // A group with no connected site collection has no site to draw analytics from, so the
            // report returns null rather than an empty model.
            if (groupInfo == null || !groupInfo.ConnectedSiteCollectionID.HasValue)
            {
                return null;
            }

            // Intersecting with a one-element array narrows the caller's permitted sites for this
            // tenant to the group's connected site. The lookup below therefore finds that site
            // only when it is among the permitted ones.
            var sitePermissions = _securityContext.GetSitePermissions(tenantId).IntersectWith(new[]
            {
                groupInfo.ConnectedSiteCollectionID.Value
            });

            var siteInfos = await _sitesRepository.GetAllSiteInfosAsync(tenantId, sitePermissions,_cancellationToken);

            // Because of the intersection, at most the connected site is expected here; if the
            // caller lacks permission the list is empty and the report returns null.
            var siteInfo = siteInfos.FirstOrDefault();

            if (siteInfo == null || !siteInfo.SharePointObjectID.HasValue)
            {
                return null;
            }

            var siteCollection =  await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(siteInfo.SharePointObjectID.Value,_cancellationToken);

            // The audit lookup uses tenantInfo.TenantId from the loaded tenant record, while the
            // repositories above use the filter's integer tenantId.
            var analyticsData = await _auditService.GetSpObjectAnalyticsData(tenantInfo.TenantId, siteCollection, _cancellationToken);

            // The mapper supplies the audit-derived fields; the assignments that follow overwrite
            // or add site-level values.
            var result = _mapper.Map<AnalyticsViewModel>(analyticsData);

            result.Size = siteInfo.StorageUsedMB;
            result.SharePointActivity = new ActivityDateTime(siteInfo.SharePointLastActivity);
            result.ExchangeActivity = new ActivityDateTime(siteInfo.ExchangeLastActivity);
            // The Yammer and Teams entries also pass whether the site type is Yammer or Team,
            // which the SharePoint and Exchange entries do not.
            result.YammerActivity = new ActivityDateTime(siteInfo.YammerLastActivity,siteInfo.SiteType.IsYammer());
            result.TeamsActivity = new ActivityDateTime(siteInfo.TeamsLastActivity,siteInfo.SiteType.IsTeam());

            // The file count is looked up by the site's DatabaseId, a different key from the
            // SharePointObjectID used for the analytics.
            var fileCount = await _sharePointObjectsRepository.GetFileCountForEntireSiteAsync(siteInfo.DatabaseId, _cancellationToken);

            result.Files = fileCount;
            result.IsTeamsChatActivityEnabled = tenantInfo.IsTeamsChatActivityEnabled;

            return result;
        }
    }
}

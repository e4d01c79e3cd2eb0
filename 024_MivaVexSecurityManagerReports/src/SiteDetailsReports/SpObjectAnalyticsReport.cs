/*
 * Produces the content analytics panel for one SharePoint object chosen through the tenant and
 * SharePoint object filters. setReportStateBeforeLoad reads both filters, loads the tenant, the
 * object and its connected site, and returns a private OneDrive state when the tenant protects
 * OneDrive privacy. It also fills the fields that loadDataInternal later relies on.
 * loadDataInternal maps audit analytics data to the view model. For a root web with type id 2 it
 * then overlays site-level size, activity dates and an entire-site file count; for any other
 * object it counts the files within the object's structure.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using GeneralInfoViewModels = MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.SiteDetailsReports
{
    [ReportDescriptor(ReportTypeEnum.SPObjectAnalyticsDetails, "SP object analytics")]
    public class SpObjectAnalyticsReport : ReportBase<AnalyticsViewModel, AnalyticsViewModel>
    {
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly IAuditService _auditService;
        private readonly IMapper _mapper;


        /// <summary>
        /// Set in setReportStateBeforeLoad from the filters; the value is 0 when a filter is empty.
        /// </summary>
        private int _tenantId;
        private int _spObjectId;

        /// <summary>
        /// Filled by setReportStateBeforeLoad, and loadDataInternal dereferences both without
        /// checks, so that method must have run first.
        /// </summary>
        private TenantInfo _tenant;
        private SharePointObjectInfo _spObject;

        public SpObjectAnalyticsReport(ITenantRepository tenantRepository, ISharePointObjectsRepository sharePointObjectsRepository,
            ISitesRepository sitesRepository, IAuditService auditService, IMapper mapper) : base(tenantRepository)
        {
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _sitesRepository = sitesRepository;
            _auditService = auditService;
            _mapper = mapper;


            registerFilter(BuiltinFilters.TenantsFilter);
            registerFilter(BuiltinFilters.SharePointObjectsFilter);

            ReportSettings.ControlType = ReportControlTypeEnum.ContentAnalytics;
        }


        protected override async Task<AnalyticsViewModel> loadDataInternal()
        {
            var shaPointObjectAnalyticsData = await _auditService.GetSpObjectAnalyticsData(_tenant.TenantId, _spObject, _cancellationToken);
            AnalyticsViewModel analytics = _mapper.Map<AnalyticsViewModel>(shaPointObjectAnalyticsData);
            // Only a root web with type id 2 takes site-level figures; every other object gets
            // just a structure file count.
            if (_spObject.SPObjectTypeID == 2 && _spObject.IsRootWeb)
            {
                // Narrows the user's site permissions to the object's connected site, so the query
                // below is limited to that site.
                PointUserSitePermissions permissions = _securityContext.GetSitePermissions(_tenantId).IntersectWith(new[] { _spObject.ConnectedSiteID });

                SiteInfo sInfo = (await _sitesRepository.GetAllSiteInfosAsync(_tenantId, permissions, _cancellationToken)).FirstOrDefault();

                // If no site comes back, the audit-mapped values stay as they are and Files keeps
                // its mapped value.
                if (sInfo != null)
                {
                    analytics.Size = sInfo.StorageUsedMB;
                    analytics.SharePointActivity =
                        new GeneralInfoViewModels.ActivityDateTime(sInfo.SharePointLastActivity);
                    // The flag is true for every site type except SharePoint and
                    // CommunicationSite; a CommunicationSite, for example, passes false.
                    analytics.ExchangeActivity = new GeneralInfoViewModels.ActivityDateTime(sInfo.ExchangeLastActivity,
                        sInfo.SiteType != SiteTypeEnum.SharePoint && sInfo.SiteType != SiteTypeEnum.CommunicationSite);
                    analytics.YammerActivity = new GeneralInfoViewModels.ActivityDateTime(sInfo.YammerLastActivity,
                        sInfo.SiteType.IsYammer());
                    analytics.TeamsActivity = new GeneralInfoViewModels.ActivityDateTime(sInfo.TeamsLastActivity,
                        sInfo.SiteType.IsTeam());
                    analytics.Files = await _sharePointObjectsRepository.GetFileCountForEntireSiteAsync(sInfo.DatabaseId, _cancellationToken);
                }
            }
            else
            {
                analytics.Files = await _sharePointObjectsRepository.GetFileCountInStructureAsync(_spObjectId, _cancellationToken);
            }
            analytics.IsTeamsChatActivityEnabled = _tenant.IsTeamsChatActivityEnabled;
            return analytics;
        }




        protected override ReportStateEnum setReportStateBeforeLoad()
        {
            _tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            _spObjectId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).FirstOrDefault();

            _tenant = _tenantRepository.GetTenantById(_tenantId);

            // The async repository calls are waited on synchronously because this override returns
            // its state synchronously.
            _spObject = _sharePointObjectsRepository.GetSharePointObjectByIdAsync(_spObjectId, _cancellationToken).GetAwaiter().GetResult();

            SiteInfoLite site =
                _sitesRepository.GetConnectedSiteCollectionByDbId(_spObject.ConnectedSiteID, _cancellationToken).GetAwaiter().GetResult();

            // Returning here skips the base state, so a protected OneDrive always yields
            // PrivateOneDrive.
            if (site.SiteType.IsOneDrive() && _tenant.ProtectOneDrivePrivacy)
            {
                return ReportStateEnum.PrivateOneDrive;
            }


            return base.setReportStateBeforeLoad();
        }
    }
}

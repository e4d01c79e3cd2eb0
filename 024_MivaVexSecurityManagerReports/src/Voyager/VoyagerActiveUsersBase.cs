/*
 * Loads active-user analytics for one tenant and hands the results to a subclass for mapping.
 * loadDataInternal reads the filters, keeps only sites that are both selected and permitted, and
 * queries Voyager either for a single SharePoint object or for the whole site set. It then gathers
 * the users with access to those targets and resolves every user name seen into principal details.
 * mapVoyagerResults receives the raw hits together with lookups by site Guid and by user name,
 * plus the access lists by site id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    public abstract class VoyagerActiveUsersBase<TViewModel, TReportData> : VoyagerReportBase<TViewModel, TReportData> where TViewModel : class
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly IPrincipalService _principalService;
        private readonly IPrincipalRepository _principalRepository;

        protected VoyagerActiveUsersBase(IVoyagerServiceClientFactory voyagerServiceClientFactory, ITenantRepository tenantRepository, IPrincipalService principalService, ISitesRepository sitesRepository, ISharePointObjectsRepository sharePointObjectsRepository, IPrincipalRepository principalRepository)
            : base(voyagerServiceClientFactory, tenantRepository)
        {
            // Registered in the constructor so the date, tenant and site-collection filters are in
            // place before loadDataInternal reads them.
            registerFilter(BuiltinFilters.AnalyticsDateFilter);
            registerFilter(BuiltinFilters.TenantsFilter);
            registerFilter(BuiltinFilters.SiteCollectionsFilter);

            _sitesRepository = sitesRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _principalService = principalService;
            _principalRepository = principalRepository;
        }

        /// <summary>
        /// Each lookup feeds the next: permitted sites give the Voyager site ids, the hits plus the
        /// access lists give the user names, and the names give the principal details.
        /// </summary>
        protected override async Task<TReportData> loadDataInternal()
        {
            var client = createVoyagerServiceClient();
            var dateFilter = getAnalyticsDateFilterValue();

            // Only the first selected tenant is used, and First throws if no tenant is selected.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).First();
            var selectedSiteIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter);
            var selectedSharePointObjectIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter);

            // Intersecting the permissions with the selection means a site the caller chose but
            // may not see is never queried. For example, selected {1, 2, 3} with permission on {2,
            // 3, 4} gives {2, 3}.
            var authorizedSites = _securityContext.GetSitePermissions(tenantId).IntersectWith(selectedSiteIds);
            var allSitesInfo = (await _sitesRepository.GetAllSiteInfosAsync(tenantId, authorizedSites, _cancellationToken)).ToList();
            // Keys the site infos by Guid so the mapping can resolve Voyager site ids;
            // ToDictionary throws if two sites share a Guid.
            var sitesLookup = allSitesInfo.ToDictionary(x => x.Guid, x=>x);
            // Voyager takes site identifiers as Guid strings, not database ids.
            var voyagerSiteIds = allSitesInfo.Select(x => x.Guid.ToString()).ToList();

            IEnumerable<UserHitResults> reportData;
            Dictionary<int, List<string>> allUsersWithAccessBySiteId;
            // With any object selected, the report narrows to the first selected object instead of
            // the site set.
            if (selectedSharePointObjectIds.Any())
            {
                // Loads the first selected object by its database id to get its SharePoint Guid
                // and connected site.
                var spObjectInfo = await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(selectedSharePointObjectIds.First(), _cancellationToken);
                // The single-object query takes the object's own site from the permitted sites; an
                // object whose site is not among them makes First throw.
                var voyagerReport = await client.GetSingleObjectActiveUsersReport(dateFilter.From, dateFilter.To, allSitesInfo.First(x => x.DatabaseId == spObjectInfo.ConnectedSiteID).Guid.ToString(), spObjectInfo.SPGuid.ToString());
                reportData = voyagerReport.Result;
                // Access lists come from the selected objects rather than from whole-site
                // membership.
                allUsersWithAccessBySiteId = await _sharePointObjectsRepository.GetUsersWithAccessToSharePointObject(tenantId, selectedSharePointObjectIds, _cancellationToken);
            }
            else
            {
                var voyagerReport = await client.GetActiveUsersReport(dateFilter.From, dateFilter.To, voyagerSiteIds);
                reportData = voyagerReport.Result;
                // Members of every permitted site, keyed by database site id.
                allUsersWithAccessBySiteId = await _sitesRepository.GetSiteMembers(tenantId, authorizedSites.DatabaseIdsWithPermissions.ToList(), _cancellationToken);
            }

            // Combines active users with users who have access, so users with no activity are
            // resolved too. Active [a, b] and access {7: [b, c]} give [a, b, c].
            var allRetrievedUserNames = reportData.Select(x => x.UserName).Union(allUsersWithAccessBySiteId.Values.SelectMany(x => x)).Distinct().ToList();
            var namesWithDbIds = await _principalService.GetPrincipalIdsForUsernames(tenantId, allRetrievedUserNames);
            // Keyed by Name through ToDictionary, which throws if two returned users share a name.
            var goodUsersLookup = (await _principalRepository.GetAllUsersDetails(tenantId, namesWithDbIds.Values, _cancellationToken)).ToDictionary(x => x.Name, y=>y);

            return mapVoyagerResults(reportData, sitesLookup, goodUsersLookup, allUsersWithAccessBySiteId);
        }

        /// <summary>
        /// Implementations receive sites keyed by Guid, users keyed by name and the access lists
        /// keyed by database site id.
        /// </summary>
        protected abstract TReportData mapVoyagerResults(IEnumerable<UserHitResults> dataSource, Dictionary<Guid, SecurityManager.Base.RepositoryDataTypes.Site.SiteInfo> sitesLookup, Dictionary<string, SecurityManager.Base.RepositoryDataTypes.Principal.UserInfo> usersLookup, Dictionary<int, List<string>> allUsersWithAccess);
    }
}

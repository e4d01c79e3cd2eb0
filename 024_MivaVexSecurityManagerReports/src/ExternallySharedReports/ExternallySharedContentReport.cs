/*
 * Reuses the permissions matrix report for content shared with external users. setFilterValues
 * adds fixed unique-permission and external-users-only selections on top of the base filter
 * values. getFilterValues then decides which SharePoint objects and sites the matrix covers. It
 * starts from sites where external users have permissions and fills whichever list is empty from
 * the other list.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.PermissionReports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;

namespace MivaVex.SecurityManager.Reports.ExternallySharedReports
{
    [ReportDescriptor(ReportTypeEnum.ExternallySharedContent, "Externally Shared Content", "$Resources:Business,Reports.ReportDescription.PermissionsReportsExternallySharedContent",
        ReportTagEnum.Permissions,
        ReportTagEnum.Security,
        ReportTagEnum.ExternalSharing,
        ReportTagEnum.AuditLogs)]
    public class ExternallySharedContentReport : PermissionsMatrixReport
    {
        public ExternallySharedContentReport(ISiteService siteService, ITenantRepository tenantRepository,
            IPrincipalRepository principalRepository,
            ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IMapper mapper) : base(siteService, tenantRepository, principalRepository, sitesRepository, sharePointObjectsRepository, unifiedGroupsRepository, mapper, false) {
            // No view control is shown for this report, and the two filters registered here let
            // users narrow it by object and content level display.
            ReportSettings.ControlType = ReportControlTypeEnum.None;
            registerFilter(BuiltinFilters.SharePointObjectsFilter);
            registerFilter(BuiltinFilters.ContentLevelDisplayFilter);
        }

        protected override IFilters setFilterValues(IFilters originalFilters)
        {
            var filters =  base.setFilterValues(originalFilters);
            // These values are added after the base has set its own, so every run of this report
            // carries the unique permission selection and the external-users-only selection.
            filters.AddFilterValue(BuiltinFilters.UniquePermissionSelectionFilter, new FilterValue<int>(1));
            filters.AddFilterValue(
                BuiltinFilters.UserSelectionFilter,
                new FilterValue<UserSelectionFilterEnum>(UserSelectionFilterEnum.ShowOnlyExternalUsers));
            return filters;
        }

        protected override async Task<Tuple<List<int>, List<int>>> getFilterValues(int tenantId)
        {
            var selectedObjectIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).ToList();
            // The direct cast only works if the filter value is already a List<int>, unlike the
            // object ids above, which are copied with ToList.
            var selectedSites = (List<int>)_currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter);

            // Only the selected site collections where external users hold permissions are kept as
            // the starting site set.
            var siteIds = (await SitesRepository.GetSiteIdsWhereExternalUsersHavePermissions(tenantId, selectedSites, _cancellationToken)).ToList();

            // if user did not select an object or site filter, select all sites which have external users
            if (selectedObjectIds.Count < 1)
            {
                // With no object selected, the objects default to those of the external-user sites
                // found above.
                selectedObjectIds = await SitesRepository.GetSharePointObjectIdsFromSiteIds(tenantId, siteIds, _cancellationToken);
            }

            // For example, if objects were selected but none of the chosen sites has external
            // users, the sites are derived from the selected objects instead.
            if (siteIds.Count < 1)
            {
                siteIds = await SitesRepository.GetSiteIdsFromSharePointObjectIds(tenantId, selectedObjectIds, _cancellationToken);
            }

            // The caller reads object ids from Item1 and site ids from Item2, so the order of the
            // two lists matters.
            return new Tuple<List<int>, List<int>>(selectedObjectIds, siteIds);
        }
    }
}

/*
 * Collects the audit records behind a report of what selected users did. loadAuditData keeps only
 * the selected principals that the security context lists as subordinates and builds the audit
 * user IDs from their details. It then narrows the query in one of two ways: by selected groups,
 * which ends the method, or by sites, chosen from the site filter or, for callers without global
 * read access, from all sites they hold permissions on. An optional SharePoint object selection is
 * applied last, using the same root-web rule as the site report. setReportStateBeforeLoad stops
 * tenants that protect user privacy before any data is loaded.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Filters.Enums;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Audit.Activities
{
    [ReportDescriptor(ReportTypeEnum.UserActivitiesReport, "User Activity",
        "$Resources:Business,Reports.ReportDescription.UserActivitiesReport",
        new[] { ReportTagEnum.AuditReport, ReportTagEnum.User, ReportTagEnum.MainReport }, SelectionType = GridSelectionTypeEnum.Multi)]
    public class UserActivitiesReport : AuditReportBase<AuditOverviewGridViewModel>
    {
        // Injected collaborators; each is used only inside loadAuditData.
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IAuditSecurityService _auditSecurityService;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ISitesRepository _sitesRepository;

        public UserActivitiesReport(ITenantRepository tenantRepository, ISharePointObjectsRepository sharePointObjectsRepository, IPrincipalRepository principalRepository, IAuditSecurityService auditSecurityService, IUnifiedGroupsRepository unifiedGroupsRepository, IAuditService auditService,
            ISitesRepository sitesRepository, IMapper mapper)
            : base(tenantRepository, auditService, mapper)
        {
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _principalRepository = principalRepository;
            _auditSecurityService = auditSecurityService;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _sitesRepository = sitesRepository;

            ReportSettings.ControlType = ReportControlTypeEnum.MainPage;

            registerFilter(BuiltinFilters.PrincipalsFilter, new FilterSettings() { Properties = { DisableAllFilterSelectionMode = true } });
            registerFilter(BuiltinFilters.DateFilter);
            // Unlike the site permissions report, the audit action filter is registered without a
            // category restriction.
            registerFilter(BuiltinFilters.AuditActionsFilter);
        }

        protected override async Task<IEnumerable<AuditData>> loadAuditData()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var principalIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.PrincipalsFilter, true);

            var dateFilterDto = _currentFilters.GetFilterValue<DateFilterDTO>(BuiltinFilters.DateFilter)?.First();
            // An empty or invalid principal selection, or a missing date range, returns an empty
            // list before the tenant is resolved.
            if (!principalIds.HasValidSelection || dateFilterDto == null)
            {
                return new List<AuditData>();
            }

            var tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);
            var auditActionsData = _currentFilters.GetFilterValue<AuditActionsFilterDTO>(BuiltinFilters.AuditActionsFilter).First();
            var auditActions = calculateAuditActions(auditActionsData);

            var permissions = _securityContext.GetSubordinates(tenantId);
            // Only selected principals that are also subordinates of the current caller survive.
            // For example, selected {1,2,3} against subordinates {2,3,4} leaves {2,3}.
            var subordinates = permissions.IntersectWith(principalIds);

            var principalInfos = await _principalRepository.GetAllUsersDetails(tenantId, subordinates, _cancellationToken, true);
            // If none of the remaining principals resolve to user details, nothing is queried.
            if (!principalInfos.Any())
            {
                return new List<AuditData>();
            }

            // The ID list holds every user Name plus the Email of external users whose Email is
            // not empty. Union removes duplicates, so an internal user "a" and an external user
            // "b" with email e give {"a","b",e}.
            IEnumerable<string> userIds = principalInfos.Select(x => x.Name).Union(
                principalInfos.Where(x => x.IsExternalUser && !string.IsNullOrEmpty(x.Email)).Select(x => x.Email));

            var groupsFilter = _currentFilters.GetFilterValue<int>(BuiltinFilters.GroupsFilter);

            var returnOriginalFormat = _currentFilters.GetFilterValue<bool>(BuiltinFilters.ExportModeFilter).FirstOrDefault();
            var fieldSelectorType = returnOriginalFormat ? FieldSelectorTypeEnum.Extended : FieldSelectorTypeEnum.Standard;

            // Only the ExternalSharing option switches to the external-user row cap; otherwise one
            // row beyond the report maximum is requested.
            int? maxResultsToReturn = auditActionsData.SelectedOption == AuditActionsFilterEnum.ExternalSharing
                ? MaxRowsToReturnWhenFilteringForExternalUsers : _auditService.MaxRowsInReport + 1;

            IEnumerable<UnifiedGroupData> groupInfos = null;
            // A valid group selection takes precedence: the site collection and SharePoint object
            // filters are never read on this path.
            if (groupsFilter.HasValidSelection)
            {
                groupInfos = await _auditSecurityService.GetGroupDetails(tenantId, groupsFilter, _securityContext);
                if (!groupInfos.Any())
                {
                    return new List<AuditData>();
                }

                var parameters = QueryDataMapper.MapPrincipalQueryParams(tenantGuid, userIds, auditActions, dateFilterDto, groupInfos);

                var auditReportDataWithGroup = _auditService.GetAuditReportData(parameters, _cancellationToken, maxResultsToReturn, true, fieldSelectorType);
                // A null user selection type is passed, because this report registers no user
                // selection filter.
                return filterExternalSharingActionsAndByUserType(auditReportDataWithGroup, null, auditActionsData.SelectedOption);   
            }

            // siteGuids stays null when there is no site selection and the caller has global read
            // access.
            IEnumerable<string> siteGuids = null;

            var siteCollectionsFilter = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter);
            IEnumerable<SiteInfo> siteInfos = null;
            if (siteCollectionsFilter.HasValidSelection)
            {
                siteInfos = await _auditSecurityService.GetSiteDetails(tenantId, _securityContext, siteCollectionsFilter);

                if (!siteInfos.Any())
                {
                    return new List<AuditData>();
                }
            }
            else if (!_securityContext.GetBasePermissions(tenantId).HasGlobalReadAccess)
            {
                siteInfos = await _sitesRepository.GetAllSiteInfosAsync(tenantId,
                    _securityContext.GetSitePermissions(tenantId),
                    System.Threading.CancellationToken.None);

                if (!siteInfos.Any())
                {
                    return new List<AuditData>();
                }
            }

            // When sites are known, groupInfos is set to the unified groups connected to those
            // sites.
            if (siteInfos != null && siteInfos.Any())
            {
                siteGuids = siteInfos.Select(x => x.Guid.ToString());
                groupInfos = _unifiedGroupsRepository.GetUnifiedGroupByConnectedSiteId(siteInfos.Select(x => x.DatabaseId));
            }

            var sharePointObjectsFilter = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter);
            // Without a SharePoint object selection, the query covers the chosen sites, or no site
            // restriction at all when siteGuids is null.
            if (!sharePointObjectsFilter.HasValidSelection)
            {
                var queryParams = QueryDataMapper.MapPrincipalQueryParams(tenantGuid, userIds, auditActions,
                    dateFilterDto, siteGuids, null, groupInfos);
                var auditDataResult = _auditService.GetAuditReportData(queryParams, _cancellationToken, maxResultsToReturn, true, fieldSelectorType);

                return filterExternalSharingActionsAndByUserType(auditDataResult, null, auditActionsData.SelectedOption);
            }

            var sharepointObjectInfos = await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(sharePointObjectsFilter, _cancellationToken);

            // Same rule as the site report: several objects, or a single non-root-web object, are
            // passed to the mapper as objects.
            if (sharepointObjectInfos.Count != 1 || !sharepointObjectInfos[0].IsRootWeb)
            {
                var queryParams = QueryDataMapper.MapPrincipalQueryParams(tenantGuid, userIds, auditActions,
                    dateFilterDto, siteGuids, sharepointObjectInfos, groupInfos);
                var auditDataResult = _auditService.GetAuditReportData(queryParams, _cancellationToken, maxResultsToReturn, true, fieldSelectorType);
                return filterExternalSharingActionsAndByUserType(auditDataResult, null, auditActionsData.SelectedOption);
            }

            // A single root web is treated like no object selection, so null objects are passed.
            var queryParams1 = QueryDataMapper.MapPrincipalQueryParams(tenantGuid, userIds, auditActions,
                dateFilterDto, siteGuids, null, groupInfos);
            var auditDataResult1 = _auditService.GetAuditReportData(queryParams1, _cancellationToken, maxResultsToReturn, true, fieldSelectorType);
            return filterExternalSharingActionsAndByUserType(auditDataResult1, null, auditActionsData.SelectedOption);
        }

        protected override ReportStateEnum setReportStateBeforeLoad()
        {
            // A missing tenant value gives id 0, which is then looked up directly.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var tenant = _tenantRepository.GetTenantById(tenantId);
            // Tenants flagged ProtectUserPrivacy get the DataPrivacyEnabled state instead of the
            // state the base class would return.
            if (tenant.ProtectUserPrivacy)
            {
                return ReportStateEnum.DataPrivacyEnabled;
            }

            return base.setReportStateBeforeLoad();
        }
    }
}

/*
 * Collects the audit records behind a report of site permission activity. The constructor
 * registers the site collection, date, audit action (limited to the Reporting category) and user
 * selection filters, and setFilterValues gives the audit action filter a default. loadAuditData
 * reads the current filter values, resolves the tenant GUID, the selected sites and the unified
 * groups connected to them, then chooses a site-wide or an object-scoped query. Whichever query
 * runs, its result passes through filterExternalSharingActionsAndByUserType with the chosen user
 * selection type and audit action option.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Filters.Enums;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Services.Implementations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Audit.Activities
{
    [ReportDescriptor(ReportTypeEnum.SitePermissionsActivities, "Site Permissions Activities", "$Resources:Business,Reports.ReportDescription.SitePermissionsActivitiesReport")]
    public class SitePermissionsActivitiesReport : AuditReportBase<AuditOverviewGridViewModel>
    {
        /// <summary>
        /// Injected collaborators; each is used only inside loadAuditData.
        /// </summary>
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly IAuditSecurityService _auditSecurityService;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;

        public SitePermissionsActivitiesReport(ITenantRepository tenantRepository, ISharePointObjectsRepository sharePointObjectsRepository, IAuditSecurityService auditSecurityService, IUnifiedGroupsRepository unifiedGroupsRepository, IAuditService auditService, IMapper mapper) : base(tenantRepository, auditService, mapper)
        {
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _auditSecurityService = auditSecurityService;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            ReportSettings.ControlType = ReportControlTypeEnum.MainPage;

            registerFilter(BuiltinFilters.SiteCollectionsFilter);
            registerFilter(BuiltinFilters.DateFilter);
            // Only the audit action filter gets custom settings: its activity category is fixed to
            // Reporting, while the other filters keep their defaults.
            var auditActionsFilterSettings = new FilterSettings();
            auditActionsFilterSettings.Properties.AuditActivityCategory = ManagementConfigurationOperationTypeEnum.Reporting;
            registerFilter(BuiltinFilters.AuditActionsFilter, auditActionsFilterSettings);
            // The tenant, SharePoint object and export mode filters are read in loadAuditData,
            // though this constructor does not register them.
            registerFilter(BuiltinFilters.AuditUserSelectionFilter);
        }

        protected override async Task<IEnumerable<AuditData>> loadAuditData()
        {
            var siteIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter);
            var dateFilterDto = _currentFilters.GetFilterValue<DateFilterDTO>(BuiltinFilters.DateFilter)?.First();
            // Without a valid site selection or a date range, no query is built and an empty list
            // is returned.
            if (!siteIds.HasValidSelection || dateFilterDto == null)
            {
                return new List<AuditData>();
            }

            // FirstOrDefault yields 0 when no tenant value is present, and that 0 is passed on to
            // GetTenantGuid and GetSiteDetails.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);

            var userSelectionFilter = _currentFilters.GetFilterValue<AuditUserSelectionFilterDTO>(BuiltinFilters.AuditUserSelectionFilter).FirstOrDefault();
            // Only the SpecificPeople selection produces a user list; every other selection type
            // passes null to the query mappers.
            var auditUserIds = userSelectionFilter.SelectionType == UserSelectionWithSpecificFilterEnum.SpecificPeople ? getEmailsAndUserNames(userSelectionFilter.SpecificPeople) : null;

            // setFilterValues adds a default SourceObject entry for this filter.
            var auditActionsData = _currentFilters.GetFilterValue<AuditActionsFilterDTO>(BuiltinFilters.AuditActionsFilter).First();
            var auditActions = calculateAuditActions(auditActionsData);

            // Materialised so that the emptiness check and the later DatabaseId and mapper uses
            // work on one list.
            var siteInfos = (await _auditSecurityService.GetSiteDetails(tenantId, _securityContext, siteIds)).ToList();
            if (!siteInfos.Any())
            {
                return new List<AuditData>();
            }

            // Unified groups connected to the selected sites are looked up by DatabaseId and
            // passed to every query shape below.
            IEnumerable<UnifiedGroupData> groupData = _unifiedGroupsRepository.GetUnifiedGroupByConnectedSiteId(siteInfos.Select(x => x.DatabaseId));

            var sharePointObjectIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).ToList();

            // The AllUsers and UsersNOTAssignedWithPoint selections and the ExternalSharing option
            // use the separate MaxRowsToReturnWhenFilteringForExternalUsers cap. Any other
            // combination asks for one row beyond the report maximum, for example 5001 when
            // MaxRowsInReport is 5000.
            int? maxResultsToReturn = (userSelectionFilter.SelectionType == UserSelectionWithSpecificFilterEnum.UsersNOTAssignedWithPoint
                                       || userSelectionFilter.SelectionType == UserSelectionWithSpecificFilterEnum.AllUsers
                                       || auditActionsData.SelectedOption == AuditActionsFilterEnum.ExternalSharing)
                                       ? MaxRowsToReturnWhenFilteringForExternalUsers : _auditService.MaxRowsInReport + 1;

            var returnOriginalFormat = _currentFilters.GetFilterValue<bool>(BuiltinFilters.ExportModeFilter).FirstOrDefault();
            // Export mode true selects the Extended field set, while an absent value (false)
            // selects Standard.
            var fieldSelectorType = returnOriginalFormat ? FieldSelectorTypeEnum.Extended : FieldSelectorTypeEnum.Standard;

            // With no SharePoint objects selected, the whole selected sites are queried.
            if (!sharePointObjectIds.Any())
            {
                var queryParams = QueryDataMapper.MapSiteQueryParams(tenantGuid, siteInfos, auditActions,
                    dateFilterDto, groupData, auditUserIds);
               var siteAuditDataResult =
                    _auditService.GetAuditReportData(queryParams, _cancellationToken, maxResultsToReturn, true, fieldSelectorType);

               return filterExternalSharingActionsAndByUserType(siteAuditDataResult, userSelectionFilter.SelectionType, auditActionsData.SelectedOption);    
            }

            var sharepointObjectInfos = await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(sharePointObjectIds, _cancellationToken);

            // Two or more objects, or a single object that is not a root web, go to the
            // object-scoped query. For example, two selected lists give Count 2 and take this
            // branch.
            if (sharepointObjectInfos.Count != 1 || !sharepointObjectInfos[0].IsRootWeb)
            {
                var queryParams = QueryDataMapper.MapSiteObjectQueryParams(tenantGuid, siteInfos,
                    sharepointObjectInfos, auditActions, dateFilterDto, groupData, auditUserIds);
                var sharepointAuditDataResult = _auditService.GetAuditReportData(queryParams, _cancellationToken, maxResultsToReturn, true, fieldSelectorType);

                return filterExternalSharingActionsAndByUserType(sharepointAuditDataResult, userSelectionFilter.SelectionType, auditActionsData.SelectedOption);    
            }

            // Exactly one root web object is selected, so the query is the same site-wide one used
            // when no objects are chosen.
            var siteParams = QueryDataMapper.MapSiteQueryParams(tenantGuid, siteInfos, auditActions,
                dateFilterDto, groupData, auditUserIds);
            var siteAuditDataResult2 =
                _auditService.GetAuditReportData(siteParams, _cancellationToken, maxResultsToReturn, true, fieldSelectorType);

            return filterExternalSharingActionsAndByUserType(siteAuditDataResult2, userSelectionFilter.SelectionType, auditActionsData.SelectedOption);
        }

        /// <summary>
        /// Each principal adds its DisplayId followed by its Email, so two principals give four
        /// entries. Null entries are not removed, and a null list returns null.
        /// </summary>
        private List<string> getEmailsAndUserNames(List<PeoplePickerPrincipalDTO> principals)
        {
            if (principals == null)
            {
                return null;
            }
            var results = principals.SelectMany(p => new[] { p.DisplayId, p.Email });
            return results?.ToList();
        }

        /// <summary>
        /// The base defaults are applied first, and the SourceObject default for the audit action
        /// filter is added on top of them.
        /// </summary>
        protected override IFilters setFilterValues(IFilters originalFilters)
        {
            var filters = base.setFilterValues(originalFilters);

            filters.AddDefaultFilterValue(BuiltinFilters.AuditActionsFilter,
                new FilterValue<AuditActionsFilterDTO>(new[] { new AuditActionsFilterDTO() { SelectedOption = AuditActionsFilterEnum.SourceObject } }));

            return filters;
        }
    }
}

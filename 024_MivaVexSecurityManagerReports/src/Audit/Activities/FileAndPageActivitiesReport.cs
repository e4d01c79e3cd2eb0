/*
 * Builds the audit rows for a report of file and page activity in SharePoint, driven by the
 * filters registered in the constructor. loadAuditData reads the tenant, date, object, site
 * collection, user and action filters, and returns an empty list early when there is nothing to
 * query. Otherwise it resolves the tenant GUID and site details, then builds either a site-wide or
 * an object-level query through QueryDataMapper. Whichever query runs, its result goes through
 * filterExternalSharingActionsAndByUserType with the chosen user type and action option.
 * _currentFilters, _tenantRepository, _auditService, _securityContext and _cancellationToken are
 * not declared here and come from AuditReportBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Setup;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Filters.Enums;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
namespace MivaVex.SecurityManager.Reports.Audit.Activities
{
    [ReportDescriptor(ReportTypeEnum.FileAndPageActivitiesReport, "File and Page Activities", "$Resources:Business,Reports.ReportDescription.FileAndPageActivitiesReport", ReportTagEnum.POINT17, ReportTagEnum.POINTTresor)]
    public class FileAndPageActivitiesReport : AuditReportBase<AuditOverviewGridViewModel>
    {
        /// <summary>
        /// Turns the object ids picked in the SharePoint objects filter into SharePointObjectData,
        /// which decides the query path.
        /// </summary>
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        /// <summary>
        /// Supplies site details for the selected site collections under the current security
        /// context; an empty answer ends the report with no rows.
        /// </summary>
        private readonly IAuditSecurityService _auditSecurityService;
        /// <summary>
        /// Used only to learn whether a Voyager tenant configuration exists; the flag is passed
        /// into every query mapping.
        /// </summary>
        private readonly IVoyagerServiceClientFactory _voyagerServiceClientFactory;

        public FileAndPageActivitiesReport(ITenantRepository tenantRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            IAuditSecurityService auditSecurityService,
            IAuditService auditService,
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            IMapper mapper)
            : base(tenantRepository, auditService, mapper)
        {
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _auditSecurityService = auditSecurityService;
            _voyagerServiceClientFactory = voyagerServiceClientFactory;

            ReportSettings.ControlType = ReportControlTypeEnum.AuditControl;
            registerFilter(BuiltinFilters.SharePointObjectsFilter);
            registerFilter(BuiltinFilters.DateFilter);
            // The actions filter is limited to the SharePoint object audit category, so its
            // choices match this report.
            registerFilter(BuiltinFilters.AuditActionsFilter, new FilterSettings() { Properties = { AuditActivityCategory = ManagementConfigurationOperationTypeEnum.AuditReportSharePointObjects } });
            registerFilter(BuiltinFilters.AuditUserSelectionFilter);
        }

        protected override async Task<IEnumerable<AuditData>> loadAuditData()
        {
            // FirstOrDefault yields 0 when no tenant value is set.
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // The null-conditional gives null when the filter returns no collection, which leads
            // to the empty result below; an empty collection makes First throw instead.
            var dateFilterDto = _currentFilters.GetFilterValue<DateFilterDTO>(BuiltinFilters.DateFilter)?.First();
            List<int> spObjects = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).ToList();
            List<int> siteIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter).ToList();
            var userFilter = _currentFilters.GetFilterValue<AuditUserSelectionFilterDTO>(BuiltinFilters.AuditUserSelectionFilter).FirstOrDefault();

            List<string> auditUserIds = null;
            // Only a Specific selection builds a list of user ids; for any other selection the
            // list stays null.
            if (userFilter.SelectionType == UserSelectionWithSpecificFilterEnum.Specific)
            {
                auditUserIds = getEmailsAndUserNames(userFilter.SpecificPeople);
            }

            // This check runs before any repository or service call, so a missing date range, or
            // no objects and no sites, costs nothing.
            if ((!spObjects.Any() && !siteIds.Any()) || dateFilterDto is null)
            {
                return new List<AuditData>();
            }

            var tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);
            // Only the success flag is kept; the configuration itself is discarded.
            bool isVoyagerConfigured = _voyagerServiceClientFactory.TryGetVoyagerTenantConfiguration(tenantGuid, out var _);
            var auditActionsData = _currentFilters.GetFilterValue<AuditActionsFilterDTO>(BuiltinFilters.AuditActionsFilter).First();
            // if no actions are selected, use all
            auditActionsData.SelectedOption = (auditActionsData.SelectedOption == AuditActionsFilterEnum.None) ? AuditActionsFilterEnum.FileAndPage : auditActionsData.SelectedOption;
            var auditActions = calculateAuditActions(auditActionsData);

            List<SiteInfo> siteInfos = (await _auditSecurityService.GetSiteDetails(tenantId, _securityContext, siteIds)).ToList();
            if (!siteInfos.Any())
            {
                return new List<AuditData>();
            }

            BaseQueryableProperties auditQuery;

            // add a few results to know if results were too many
            // for external users, max number of rows to return is larger as they get filtered afterwards
            int? maxResultsToReturn = (userFilter.SelectionType == UserSelectionWithSpecificFilterEnum.All || userFilter.SelectionType == UserSelectionWithSpecificFilterEnum.Specific) ?
                _auditService.MaxRowsInReport + 1 : MaxRowsToReturnWhenFilteringForExternalUsers;

            bool exportMode = _currentFilters.GetFilterValue<bool>(BuiltinFilters.ExportModeFilter).FirstOrDefault();
            // Export mode asks for the Security field set; the normal view uses the Base set.
            var fieldSelectorType = exportMode ? FieldSelectorTypeEnum.Security : FieldSelectorTypeEnum.Base;

            // With no specific objects chosen, the whole content of the selected sites is queried.
            if (!spObjects.Any())
            {
                auditQuery = QueryDataMapper.MapSiteQueryParams(tenantGuid, siteInfos, auditActions, dateFilterDto, null, auditUserIds, isVoyagerConfigured);
                var spOverviewData = _auditService.GetAuditReportData(auditQuery, _cancellationToken, maxResultsToReturn, fieldSelectorType: fieldSelectorType);
                return filterExternalSharingActionsAndByUserType(spOverviewData, userFilter.SelectionType, auditActionsData.SelectedOption);
            }

            List<SharePointObjectData> objectInfos = await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(spObjects, cancellationToken: _cancellationToken);

            // all objects in sharepoint report, query all content of site
            if (objectInfos.Count == 1 && objectInfos[0].IsRootWeb)
            {
                // A single root web object is handled like the no-object case; several objects, or
                // one that is not a root web, take the object-level query below.
                auditQuery = QueryDataMapper.MapSiteQueryParams(tenantGuid, siteInfos, auditActions, dateFilterDto, null, auditUserIds, isVoyagerConfigured);
                var spOverviewData = _auditService.GetAuditReportData(auditQuery, _cancellationToken, maxResultsToReturn, fieldSelectorType: fieldSelectorType);
                return filterExternalSharingActionsAndByUserType(spOverviewData, userFilter.SelectionType, auditActionsData.SelectedOption);
            }

            // Unlike the site query, this mapping also receives objectInfos, which limits the
            // query to those objects.
            auditQuery = QueryDataMapper.MapSiteObjectQueryParams(tenantGuid, siteInfos, objectInfos, auditActions, dateFilterDto, null, auditUserIds, isVoyagerConfigured);
            var overviewData = _auditService.GetAuditReportData(auditQuery, _cancellationToken, maxResultsToReturn, fieldSelectorType: fieldSelectorType);
            return filterExternalSharingActionsAndByUserType(overviewData, userFilter.SelectionType, auditActionsData.SelectedOption);
        }

        /// <summary>
        /// Returns null for null input. Otherwise each principal adds two entries, DisplayId then
        /// Email, so three principals give six strings; duplicates and null values are kept as they
        /// are.
        /// </summary>
        private List<string> getEmailsAndUserNames(List<MivaVex.SecurityManager.Base.DTO.Principal.PeoplePickerPrincipalDTO> principals)
        {
            if (principals is null)
            {
                return null;
            }

            return principals.SelectMany((p) => new string[]{p.DisplayId, p.Email}).ToList();
        }
    }
}

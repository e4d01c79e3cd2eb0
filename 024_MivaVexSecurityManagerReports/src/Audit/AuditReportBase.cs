/*
 * Shared base for audit reports. A derived class supplies loadAuditData, and loadDataInternal then
 * sorts those rows newest first, trims them to the audit service's row limit while flagging
 * throttling, and maps them to the view model. Before loading, the report state is refused if the
 * tenant has audit collection turned off or if a filter holds too many values. After loading, the
 * state becomes limited if collection stopped recently. setFilterValues seeds default filter
 * values, and the helper methods turn the action filter into operation names and apply the
 * external-sharing and user-type filters.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Filters.Enums;
using MivaVex.SecurityManager.Reports.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Audit
{
    public abstract class AuditReportBase<TViewModel> : ReportBase<TViewModel, IEnumerable<TViewModel>>
        where TViewModel : class
    {
        protected readonly IAuditService _auditService;
        protected readonly IMapper _mapper;
        /// <summary>
        /// Upper bound on how many values the site collection, principal or SharePoint object
        /// filters may carry before the query is refused.
        /// </summary>
        protected const int MAX_CLAUSES = 1024;
        protected const int MaxRowsToReturnWhenFilteringForExternalUsers = 500_000;

        /// <summary>
        /// Implemented by each audit report to fetch raw rows; sorting, throttling and mapping are
        /// applied afterwards by loadDataInternal.
        /// </summary>
        protected abstract Task<IEnumerable<AuditData>> loadAuditData();

        protected AuditReportBase(
            ITenantRepository tenantRepository,
            IAuditService auditService,
            IMapper mapper)
            : base(tenantRepository)
        {
            _mapper = mapper;
            _auditService = auditService;
        }

        protected override ReportStateEnum setReportStateBeforeLoad()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // Blocks on the tenant lookup with .Result, because this override is synchronous.
            var (auditCollectionEnabled, lastStopTime) = _tenantRepository.GetTenantAuditCollectionInfo(tenantId)
                .Result;

            // With audit collection disabled the report is stopped here, before any filter checks.
            if (!auditCollectionEnabled)
                return ReportStateEnum.DataProviderQueryDisabled;

            var siteCollectionFilterValue = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter);
            var principalsFilterValue = _currentFilters.GetFilterValue<int>(BuiltinFilters.PrincipalsFilter,
                allowEmptyCollection: true);
            var sharePointObjectsValue = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter)
                .ToList();

            // A filter is rejected only when it holds more than 1024 values. For example, 1024
            // site collections pass, but 1025 return DataProviderQueryTooManyClauses.
            if (principalsFilterValue.Count > MAX_CLAUSES ||
                siteCollectionFilterValue.Count > MAX_CLAUSES ||
                sharePointObjectsValue.Count > MAX_CLAUSES)
                return ReportStateEnum.DataProviderQueryTooManyClauses;

            return ReportStateEnum.None;
        }


        protected override async Task<IEnumerable<TViewModel>> loadDataInternal()
        {
            var loadedData = (await loadAuditData()).ToList();

            // Sorting comes before throttling so that, when rows are cut, the newest ones are
            // kept.
            loadedData = getSortedData(loadedData).ToList();

            loadedData = checkForThrottling(loadedData);

            // Mapping runs last, on the already trimmed list, so only rows that are kept get
            // converted.
            return _mapper.Map<IEnumerable<TViewModel>>(loadedData);
        }


        protected override ReportStateEnum setReportStateAfterLoad()
        {
            // The extra check only applies once the base reports that data was loaded; any other
            // state passes through unchanged.
            var state = base.setReportStateAfterLoad();
            if (state == ReportStateEnum.ReportDataLoaded)
            {
                var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

                var (_, lastStopTime) =
                    _tenantRepository.GetTenantAuditCollectionInfo(tenantId).Result;

                // Marks the result as limited when collection stopped less than 12 hours ago. A
                // stop 5 hours ago is later than now minus 12 hours, so the state is Limited; a
                // stop 20 hours ago leaves ReportDataLoaded.
                if (lastStopTime != null && DateTime.Now.AddHours(-12) < lastStopTime)
                {
                    return ReportStateEnum.DataProviderQueryLimited;
                }
            }

            return state;
        }

        protected List<AuditData> checkForThrottling(List<AuditData> auditData)
        {
            // A count equal to the limit is returned untouched; only a strictly larger count
            // triggers throttling.
            if (auditData.Count <= _auditService.MaxRowsInReport)
            {
                return auditData;
            }

            // Records the throttled state on the report before cutting the list to the first
            // MaxRowsInReport rows.
            markAsThrottled(ReportThrottlingStateEnum.MaxPreviewRowsNumber);
            return auditData.Take(_auditService.MaxRowsInReport).ToList();
        }

        protected override IFilters setFilterValues(IFilters originalFilters)
        {
            // Defaults to all users and to the None action option, so later reads of these filters
            // find a value.
            originalFilters.AddDefaultFilterValue(
                BuiltinFilters.AuditUserSelectionFilter,
                new FilterValue<AuditUserSelectionFilterDTO>(
                    new AuditUserSelectionFilterDTO() { SelectionType = UserSelectionWithSpecificFilterEnum.AllUsers }));

            originalFilters.AddDefaultFilterValue(
                BuiltinFilters.AuditActionsFilter,
                new FilterValue<AuditActionsFilterDTO>(new AuditActionsFilterDTO()
                { SelectedOption = AuditActionsFilterEnum.None }));

            return originalFilters;
        }

        /// <summary>
        /// Virtual so that a derived report can choose another order; the default is descending
        /// CreationTime.
        /// </summary>
        protected virtual List<AuditData> getSortedData(List<AuditData> auditData)
        {
            return auditData.OrderByDescending(x => x.CreationTime).ToList();
        }

        protected IEnumerable<string> calculateAuditActions(AuditActionsFilterDTO filter)
        {

            switch (filter.SelectedOption)
            {
                // None and All yield an empty list of actions, not null, so no operation filter
                // is applied.
                case AuditActionsFilterEnum.None:
                case AuditActionsFilterEnum.All:
                    return Enumerable.Empty<string>();
                case AuditActionsFilterEnum.AllConfigurationOperations:
                    // Operation names come from the shared configuration cache, chosen here by
                    // operation type SpecialEvent.
                    return ManagementConfigurationCache.Instance.OperationConfigurationDictionary.Values
                        .Where(x => x.OperationType == Business.Audit.Enum.ManagementConfigurationOperationTypeEnum.SpecialEvent)
                        .Select(x => x.Name);
                case AuditActionsFilterEnum.AllTrackingOperations:
                    return ManagementConfigurationCache.Instance.OperationConfigurationDictionary.Values
                        .Where(x => x.OperationType == Business.Audit.Enum.ManagementConfigurationOperationTypeEnum.UserLogon)
                        .Select(x => x.Name);
                case AuditActionsFilterEnum.Specific:
                    // The caller's list is returned as-is and is not copied or checked for null.
                    return filter.SpecificActions;
                case AuditActionsFilterEnum.SpoSettingChangedByAdmin:
                    // This option picks cached operations whose type is Retention.
                    return ManagementConfigurationCache.Instance.OperationConfigurationDictionary.Values
                        .Where(x => x.OperationType == Business.Audit.Enum.ManagementConfigurationOperationTypeEnum.Retention)
                        .Select(x => x.Name);
                default:
                    return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// External-sharing actions are filtered first, then the remaining rows are filtered by
        /// user type.
        /// </summary>
        protected IEnumerable<AuditData> filterExternalSharingActionsAndByUserType(
            IEnumerable<AuditData> auditData, UserSelectionWithSpecificFilterEnum? userSelectionFilter,
            AuditActionsFilterEnum actionFilter)
        {
            auditData = AuditCustomFilters.FilterExternalSharingActions(auditData, actionFilter);
            return AuditCustomFilters.FilterByUserType(auditData, userSelectionFilter);
        }
    }
}

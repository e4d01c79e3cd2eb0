/*
 * Prepares report filter selections for one tenant. It can replace a filter's selected IDs with
 * every ID the caller may see, and it can narrow a given selection with advanced site-type filters
 * and role-based security filters. Expansion reads sites, groups or principals through the
 * repositories, drops inactive entries and caps the result at a throttle value, reporting whether
 * the cap was hit. Trimming builds a list of filter objects, applies union filters first and
 * intersect filters second, and returns a new selection. Callers with global read access are not
 * trimmed, but a selection they pass must belong to the tenant or an exception is thrown.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Exceptions.ReportGeneration;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.AdvancedFilterTypes;
using MivaVex.SecurityManager.Business.Filters.AdvancedFilterTypes.SiteFilters;
using MivaVex.SecurityManager.Business.Filters.AdvancedFilterTypes.SecurityFilter;
using MivaVex.SecurityManager.Repository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class FilterService : IFilterService
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;

        public FilterService(ISitesRepository sitesRepository,
            ISharePointObjectsRepository sharePointObjectsRepository, IPrincipalRepository principalRepository, IUnifiedGroupsRepository unifiedGroupsRepository)
        {
            _sitesRepository = sitesRepository;
            _principalRepository = principalRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;
        }

        /// <summary>
        /// Changes the FilterSelection stored under filterId in place and returns only whether the
        /// expanded list was cut at the throttle value; filterSelection must contain filterId or
        /// the indexer throws.
        /// </summary>
        public async Task<bool> ExpandFilterSelectionAsync(Guid filterId, Dictionary<Guid, FilterSelection> filterSelection,
            int tenantId, IPointSecurityContext securityContext, CancellationToken cancellationToken, int throttleValue, bool isSecurityTrimmingDisabled = false)
        {
            List<string> expandedFilterSelection = null;
            FilterSelection originalFilterSelection = filterSelection[filterId];

            bool isThrottled = false;

            if (!isFilterExpandable(filterId))
            {
                return false;
            }

            // Sites, principals and groups are expanded from the caller's own visible IDs,
            // whatever was selected before.
            if (filterId == BuiltinFilters.SiteCollectionsFilter || filterId == BuiltinFilters.PrincipalsFilter || filterId == BuiltinFilters.GroupsFilter)
            {
                FilterExpansionResult filterExpansionResult = await expandFilterSelection(tenantId, securityContext, filterId, throttleValue, isSecurityTrimmingDisabled, cancellationToken);
                isThrottled = filterExpansionResult.IsThrottled;
                expandedFilterSelection = filterExpansionResult.ExpandedFilterSelection;
            }
            else if (filterId == BuiltinFilters.SharePointObjectsFilter && filterSelection.ContainsKey(BuiltinFilters.SiteCollectionsFilter))
            {
                // SharePoint objects are expanded from the first selected site only: its database
                // ID is mapped to a SharePoint object ID, and that object's children become the
                // selection as database ID strings. A missing or non-numeric first ID leaves the
                // selection as it was, and this path never reports throttling.
                var firstSelectionId = filterSelection[BuiltinFilters.SiteCollectionsFilter].SelectedIDs?.FirstOrDefault();
                if (int.TryParse(firstSelectionId, out var connectedSiteId))
                {
                    var siteIds = await _sitesRepository.GetSharePointObjectIdsFromSiteIds(tenantId, new List<int> { connectedSiteId }, cancellationToken);

                    expandedFilterSelection = _sharePointObjectsRepository
                        .GetSpObjectChildren<BaseSpObjectTreeNode>(siteIds.FirstOrDefault(), SharePointObjectsRepository.MapDatabaseDataToTreeNode, cancellationToken)
                        .Select(spObject => $"{spObject.DatabaseId}").ToList();
                }
            }

            // Null means nothing was expanded, so the existing selection is kept; an empty list
            // would still replace it.
            if (expandedFilterSelection != null)
            {
                originalFilterSelection.SelectedIDs = expandedFilterSelection;
            }

            return isThrottled;
        }

        /// <summary>
        /// Returns the caller's visible IDs for one filter type as strings, plus the throttle flag;
        /// a throttleValue of -1 means no cap.
        /// </summary>
        private async Task<FilterExpansionResult> expandFilterSelection(int tenantId, IPointSecurityContext securityContext, Guid filterType, int throttleValue, bool isSecurityTrimmingDisabled, CancellationToken cancellationToken)
        {
            IEnumerable<int> unfilteredValues = null;
            bool isThrottled = false;

            // here we will increment throttle value by one because we need to know if result set is throttled or it actually has exact number of values that we are checking for (i.e. Throttle = 5 -> return [1..5] - what if there is really exactly 5 values or if db has just 5 values? we additionaly throttle by 1 -> [1..6] to know for sure (if we get 6 items its throttled))
            // on the other hand if we get something like Throttle = 1000 [1..1000] and we got 1000 results we can say we are throttled for sure - because even if we had exactly 1000 in db we would not be throttled so there is no reason to throttle 1000 + 1
            int incrementedThrottle = throttleValue == -1 ? throttleValue : throttleValue + 1;

            // Turning security trimming off is treated like global read access, so principals are
            // then read for the whole tenant instead of only the caller's subordinates.
            bool isCurrentUserGlobalAdmin = isSecurityTrimmingDisabled || securityContext.GetBasePermissions(tenantId).HasGlobalReadAccess;

            if (filterType == BuiltinFilters.SiteCollectionsFilter)
            {
                PointUserSitePermissions sitePermissions = isSecurityTrimmingDisabled
                    ? PointUserSitePermissions.GetGlobalReadPermissions()
                    : securityContext.GetSitePermissions(tenantId);

                IEnumerable<SiteInfo> allSiteInfos = await _sitesRepository.GetAllSiteInfosAsync(tenantId, sitePermissions, cancellationToken);
                // Sites are fetched with no cap and only active ones are kept; the throttle is
                // applied afterwards, below.
                unfilteredValues = allSiteInfos?.Where(site => site.State == SiteStateEnum.Active).Select(site => site.DatabaseId);


            }

            if (filterType == BuiltinFilters.PrincipalsFilter)
            {
                if (isCurrentUserGlobalAdmin)
                {
                    // Only the principal query gets the incremented throttle. For example, with
                    // throttleValue 5 the repository is asked for up to 6 IDs, and getting 6 back
                    // marks the result as throttled below.
                    unfilteredValues = await _principalRepository.GetAllUserIds(tenantId, cancellationToken, incrementedThrottle);
                }
                else
                {
                    // Callers without global access get their subordinate IDs from the security
                    // context with no database query.
                    unfilteredValues = securityContext.GetSubordinates(tenantId).DatabaseIdsWithPermissions;
                }
            }

            if (filterType == BuiltinFilters.GroupsFilter)
            {
                PointUserGroupPermissions groupPermissions = isSecurityTrimmingDisabled
                    ? PointUserGroupPermissions.GetGlobalReadPermissions()
                    : securityContext.GetGroupPermissions(tenantId);

                var unifiedGroups = await _unifiedGroupsRepository.GetUnifiedGroupsByTenantIdAsync(tenantId, groupPermissions, cancellationToken);
                unfilteredValues = unifiedGroups?.Where(group => group.State == SiteStateEnum.Active).Select(group => group.ID);
            }

            // Example: throttleValue 5 and 7 active sites gives the first 5 sites and IsThrottled
            // true; exactly 5 sites pass through untouched.
            if (throttleValue != -1 && unfilteredValues.Count() > throttleValue)
            {
                isThrottled = true;
                unfilteredValues = unfilteredValues.Take(throttleValue);
            }

            return new FilterExpansionResult
            {
                IsThrottled = isThrottled,
                ExpandedFilterSelection = unfilteredValues?.Select(id => $"{id}").ToList()
            };
        }

        /// <summary>
        /// Which filters apply depends on IsAllSelected. An "all" selection gets the advanced
        /// site-type filters from the enum list, while an explicit selection gets the security
        /// filter instead. The result is usually a new FilterValue, but the input instance is
        /// returned when no filter applies.
        /// </summary>
        public FilterValue<T> ApplyAdvancedFilterToSelection<T>(Guid filterId, IPointSecurityContext securityContext,
            FilterValue<T> unfilteredValues, List<AdvancedFilteringTypeEnum> advancedFilters, int tenantId, CancellationToken cancellationToken, bool isSecurityTrimmingDisabled = false)
        {
            var filters = new List<IAdvancedFilterType>();

            if (unfilteredValues.IsAllSelected)
            {
                filters.AddRange(getAdvancedFilters(advancedFilters, tenantId, cancellationToken));

                // we will preserve "all" type of Filter if it's 100% expandable and if current user is 
                // only when current user does not have access to all principals/sites/etc..., if user has read access to all then we won't force "IsAllSelected=False"
                // if filter was 100% expandable and its is "UNION filter" (not INTERSECT) then forcing IsAllSelected=False will return nothing - bug that we need to consider
                if (isFilterExpandable(filterId))
                {
                    unfilteredValues.IsAllSelected = securityContext.GetBasePermissions(tenantId).HasGlobalReadAccess;
                }
            }
            else
            {
                // For a global reader, getSecurityFilter checks that the selection belongs to the
                // tenant and then returns null. For others it returns a role-based filter, or null
                // for SharePoint objects, which are checked through their sites below.
                IAdvancedFilterType securityFilter = isSecurityTrimmingDisabled ? null : getSecurityFilter(filterId, tenantId, securityContext, unfilteredValues);
                if (securityFilter != null)
                {
                    filters.Add(securityFilter);
                }
            }

            // not implementing security checking of principals are from tenant because selection is supposed to be from UI and lastly we need to improve pagination and timeout issues
            if (filterId == BuiltinFilters.SharePointObjectsFilter && unfilteredValues.HasValidSelection && !isSecurityTrimmingDisabled)
            {
                // Access to a SharePoint object selection is decided by the sites owning each
                // selected object; any unpermitted object empties the selection.
                foreach (var globalParentIdSelected in unfilteredValues)
                {
                    // Each selected value is taken as a SharePoint object database ID and fetched
                    // one at a time, blocking on each task.
                    var spObject = _sharePointObjectsRepository.GetSharePointObjectByIdAsync(Convert.ToInt32(globalParentIdSelected), cancellationToken).GetAwaiter().GetResult();
                    // A missing object is checked as site 0; a null site filter means the caller
                    // is a global reader, so the object passes.
                    var siteFilter = getSecurityFilter(BuiltinFilters.SiteCollectionsFilter, tenantId, securityContext, new FilterValue<int> { (spObject?.ConnectedSiteID ?? 0) });
                    if (siteFilter != null && (spObject == null || !siteFilter.FilterSelection(spObject.ConnectedSiteID)))
                    {
                        return new FilterValue<T>();
                    }
                }

                // This branch returns before the union and intersect steps, so advanced filters
                // collected above never apply to SharePoint object selections.
                return unfilteredValues;
            }

            // With no filters, the input instance is returned unchanged, including any
            // IsAllSelected change made above.
            if (!filters.Any())
            {
                return unfilteredValues;
            }

            var unionFilters = filters.Where(x => x.IsUnionFilter).ToList();
            var intersectFilters = filters.Where(x => !x.IsUnionFilter);

            // When union filters exist, the set starts empty and gathers values that pass any of
            // them; otherwise it starts with all input values. Intersect filters then remove every
            // value that fails them. Example: input {1,2,3}, a union filter passing 1 and 2, and
            // an intersect filter rejecting 2 give {1}. The HashSet also drops duplicate values.
            HashSet<T> selectedIds = unionFilters.Any() ? new HashSet<T>() : new HashSet<T>(unfilteredValues);

            foreach (var unionFilter in unionFilters)
            {
                selectedIds.AddRange(unfilteredValues.Where(unionFilter.FilterSelection));
            }

            foreach (var intersectFilter in intersectFilters)
            {
                selectedIds.RemoveWhere(value => !intersectFilter.FilterSelection(value));
            }

            var outputValues = new FilterValue<T>(selectedIds.ToList());
            // If nothing was removed from an "all" selection, the flag is restored on the new
            // object; for example, 10 inputs and 10 outputs keep IsAllSelected true.
            if (unfilteredValues.IsAllSelected && outputValues.Count == unfilteredValues.Count)
            {
                outputValues.IsAllSelected = true;
            }

            return outputValues;
        }

        /// <summary>
        /// A new set is built on every access. Membership gates both ExpandFilterSelectionAsync and
        /// the IsAllSelected reset in ApplyAdvancedFilterToSelection.
        /// </summary>
        private HashSet<Guid> _expendableFilters
        {
            get
            {
                return new HashSet<Guid> { BuiltinFilters.SiteCollectionsFilter, BuiltinFilters.PrincipalsFilter, BuiltinFilters.GroupsFilter, BuiltinFilters.SharePointObjectsFilter };
            }
        }

        protected bool isFilterExpandable(Guid filterId)
        {
            return _expendableFilters.Contains(filterId);
        }

        [Obsolete(
            "Trenutno bas i nema neke koristi od ovoga, sluzi za dinamicku all selekciju (daj mi sve classic siteove), al na FE bas nije zazivjelo!")]
        private List<IAdvancedFilterType> getAdvancedFilters(List<AdvancedFilteringTypeEnum> advancedFilters, int tenantId,
            CancellationToken cancellationToken)
        {
            var advancedFilterTypes = new List<IAdvancedFilterType>();

            // A null list yields no filters, and enum values with no matching case are dropped by
            // the null check in the loop.
            if (advancedFilters == null)
            {
                return advancedFilterTypes;
            }



            foreach (var filterType in advancedFilters)
            {
                var advancedFilter = getAdvancedFilterType(filterType, tenantId, cancellationToken);

                if (advancedFilter != null)
                {
                    advancedFilterTypes.Add(advancedFilter);
                }
            }
            return advancedFilterTypes;
        }

        private IAdvancedFilterType getAdvancedFilterType(AdvancedFilteringTypeEnum advancedFilteringType, int tenantId,
            CancellationToken cancellationToken)
        {
            switch (advancedFilteringType)
            {
                case AdvancedFilteringTypeEnum.ClassicOnly:
                    // Each site-type filter is built from the tenant's basic site infos, loaded
                    // synchronously for each enum entry, so asking for several types queries the
                    // repository once per type.
                    return new ClassicSiteFilterType(_sitesRepository.GetAllBasicSiteInfosByIdAsync(tenantId, cancellationToken).Result);
                case AdvancedFilteringTypeEnum.GroupBasedOnly:
                    return new UnifiedGroupSiteFilter(_sitesRepository.GetAllBasicSiteInfosByIdAsync(tenantId, cancellationToken).Result);
                case AdvancedFilteringTypeEnum.OneDriveOnly:
                    return new OneDriveSiteFilter(_sitesRepository.GetAllBasicSiteInfosByIdAsync(tenantId, cancellationToken).Result);
            }

            return null;
        }

        /// <summary>
        /// Returns null when no trimming applies. It throws UnauthorizedReportGenerationException
        /// when a global reader's selection includes IDs from another tenant.
        /// </summary>
        private IAdvancedFilterType getSecurityFilter<T>(Guid filterId, int tenantId, IPointSecurityContext securityContext, FilterValue<T> unfilteredValues)
        {
            HashSet<int> permittedIds = null;

            if (securityContext.GetBasePermissions(tenantId).HasGlobalReadAccess)
            {
                bool hasProperSelection = true;

                if (filterId == BuiltinFilters.SiteCollectionsFilter)
                {
                    // Every selected value is cast to int, so this check expects integer IDs, and
                    // a single ID outside the tenant fails the whole selection.
                    hasProperSelection = _sitesRepository.AreSitesFromTenant(unfilteredValues.Cast<int>().ToArray(), tenantId);
                }
                if (filterId == BuiltinFilters.GroupsFilter)
                {
                    hasProperSelection = _unifiedGroupsRepository.AreGroupsFromTenant(unfilteredValues.Cast<int>().ToArray(), tenantId);
                }
                if (filterId == BuiltinFilters.PrincipalsFilter)
                {
                    hasProperSelection = _principalRepository.ArePrincipalsFromTenant(unfilteredValues.Cast<int>().ToArray(), tenantId);
                }
                if (filterId == BuiltinFilters.SharePointObjectsFilter)
                {
                    hasProperSelection = _sharePointObjectsRepository.AreSpObjectsFromTenant(unfilteredValues.Cast<int>().ToArray(), tenantId);
                }

                if (!hasProperSelection)
                {
                    // Instead of trimming the foreign IDs away, report generation stops.
                    throw new UnauthorizedReportGenerationException();
                }

                return null;
            }

            // Callers without global access are limited to the permitted database IDs held in the
            // context. SharePoint objects match none of these branches, so they get no filter
            // here.
            if (filterId == BuiltinFilters.SiteCollectionsFilter)
            {
                permittedIds = securityContext.GetSitePermissions(tenantId).DatabaseIdsWithPermissions;
            }
            else if (filterId == BuiltinFilters.GroupsFilter)
            {
                permittedIds = securityContext.GetGroupPermissions(tenantId).DatabaseIdsWithPermissions;
            }
            else if (filterId == BuiltinFilters.PrincipalsFilter)
            {
                permittedIds = securityContext.GetSubordinates(tenantId).DatabaseIdsWithPermissions;
            }

            return permittedIds == null ? null : new RoleBasedSecurityFilter(permittedIds);
        }
    }
}

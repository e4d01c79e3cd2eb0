/*
 * Resolves each filter id in a selection dictionary into a typed FilterValue for report code. A
 * lookup checks the cache first, then falls back to a registered default or an empty value when
 * the id has no selection. Otherwise an All selection may be expanded by the filter service, the
 * ids become a FilterValue, advanced filters are applied, items are transformed and the result is
 * cached. The throttled variant caps the principal, security group and site collection filters at
 * limits read from global options. Clone gives an independent selection dictionary while sharing
 * the resolved values.
 */
using MivaVex.SecurityManager.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Services.Contracts;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Filters
{
    public class Filters : IFilters
    {
        private readonly IFilterService _filterService;
        private readonly IGlobalOptionsService _globalOptionsService;

        /// <summary>
        /// Kept by reference, not copied, so the caller's dictionary sees every change made through
        /// this instance.
        /// </summary>
        private readonly Dictionary<Guid, FilterSelection> _filters;
        /// <summary>
        /// Holds the first resolved value per id. Later lookups return it whatever T or flags they
        /// pass, and a cached value read as a different FilterValue&lt;T&gt; comes back null.
        /// </summary>
        private readonly Dictionary<Guid, object> _filterValuesCache = new Dictionary<Guid, object>();
        /// <summary>
        /// Consulted only when an id has no entry in _filters, so a selection for an id always wins
        /// over its default.
        /// </summary>
        private readonly Dictionary<Guid, object> _defaultFilterValues = new Dictionary<Guid, object>();
        private readonly IPointSecurityContext _securityContext;
        private readonly CancellationToken _cancellationToken;

        public Filters(IFilterService filterService, IGlobalOptionsService globalOptionsService, Dictionary<Guid, FilterSelection> filters, 
            IPointSecurityContext securityContext, CancellationToken cancellationToken)
        {
            _filterService = filterService;
            _globalOptionsService = globalOptionsService;
            _filters = filters;
            _securityContext = securityContext;
            _cancellationToken = cancellationToken;
        }

        /// <summary>
        /// The cache and default dictionaries passed to this constructor are stored, and
        /// _globalOptionsService stays null.
        /// </summary>
        protected Filters(IFilterService filterService, Dictionary<Guid, FilterSelection> filters, IPointSecurityContext securityContext, 
            CancellationToken cancellationToken, Dictionary<Guid, object> cacheValues, Dictionary<Guid, object> defaultValues)
        {
            _filterService = filterService;
            _filters = filters;
            _securityContext = securityContext;
            _cancellationToken = cancellationToken;
            // A null dictionary keeps the empty one from the field initializer.
            _filterValuesCache = cacheValues ?? _filterValuesCache;
            _defaultFilterValues = defaultValues ?? _defaultFilterValues;
        }

        /// <summary>
        /// Returns the filter value trimmed to the configured limit. For example, with a limit of
        /// 500 and 620 selected principals, the first 500 are kept, IsAllSelected turns false and
        /// throttleType is PrincipalFilterChanged. Because res is the instance held in the cache,
        /// the trim also shows in later lookups of that id.
        /// </summary>
        public FilterValue<T> GetThrottledFilterValue<T>(Guid id, out ReportThrottlingStateEnum throttleType, 
            bool isSecurityTrimmingDisabled = false)
        {
            var throttleValue = getThrottleValueByFilterGuid(id);
            var res = getFilterValue<T>(id, throttleValue, out bool responseThrottled, isSecurityTrimmingDisabled);
            
            throttleType = ReportThrottlingStateEnum.NotThrottled;
            // A limit of -1 means this filter has no configured cap.
            if ((throttleValue != -1 && res.Count > throttleValue) || responseThrottled)
            {
                throttleType = getThrottleTypeByFilterGuid(id);
                res.IsAllSelected = false;
                var selection = res.Take(throttleValue).ToList();
                res.Clear();
                res.AddRange(selection);
            }
            return res;
        }

        /// <summary>
        /// Passes -1 as the limit, so no cap applies. With allowAll false, an All selection is
        /// treated like an explicit list. With allowEmptyCollection true, All is left unexpanded,
        /// so the value keeps whatever ids are stored and is still marked IsAllSelected.
        /// </summary>
        public FilterValue<T> GetFilterValue<T>(Guid id, bool isSecurityTrimmingDisabled = false, bool allowEmptyCollection = false, bool allowAll = true)
        {
            return getFilterValue<T>(id, -1, out bool responseThrottled, isSecurityTrimmingDisabled, allowEmptyCollection, allowAll);
        }

        private FilterValue<T> getFilterValue<T>(Guid id, int throttleValue, out bool isThrottled, bool isSecurityTrimmingDisabled, bool allowEmptyCollection = false, bool allowAll = true)
        {
            isThrottled = false;
            // A cache hit skips expansion and advanced filters, so flags passed on later calls
            // have no effect.
            if (_filterValuesCache.ContainsKey(id))
            {
                return _filterValuesCache[id] as FilterValue<T>;
            }

            // With no selection for id, a registered default is returned, or else an empty
            // FilterValue that is not cached.
            if (!_filters.ContainsKey(id))
            {
                if (_defaultFilterValues.ContainsKey(id))
                {
                    return _defaultFilterValues[id] as FilterValue<T>;
                }

                return new FilterValue<T>();
            }

            var allSelection = allowAll && isAllSelected(_filters[id]);

            if (allSelection && !allowEmptyCollection)
            {
                // An All selection is expanded into concrete ids by writing them into
                // _filters[id], unless the caller takes it as an empty value. The async call is
                // blocked on synchronously.
                isThrottled = _filterService
                    .ExpandFilterSelectionAsync(id, _filters, TenantId, _securityContext, _cancellationToken, throttleValue, isSecurityTrimmingDisabled)
                    .GetAwaiter()
                    .GetResult();
            }

            var value = FilterValue<T>.CreateFilterValue(_filters[id].SelectedIDs);
            if (value == null)
            {
                throw new ArgumentException("Filter value cannot be null!");
            }

            // A throttled expansion holds only part of All, so the value is not flagged as All.
            value.IsAllSelected = allSelection && !isThrottled;

            // value is replaced by whatever the service returns, and that result is what gets
            // transformed and cached.
            value = _filterService.ApplyAdvancedFilterToSelection(id, _securityContext, value,
                _filters[id].AdvancedFilters, TenantId, _cancellationToken, isSecurityTrimmingDisabled);

            //transformira properti u filter value prije nego se vrati natrag
            if (typeof(IFilterValueTransformation).IsAssignableFrom(typeof(T)))
            {
                // Transform runs on each item before the value is cached, so items read from the
                // cache are already transformed.
                foreach (T item in value)
                {
                    ((IFilterValueTransformation)item).Transform();
                }
            }

            _filterValuesCache[id] = value;

            return value;

        }

        public Dictionary<Guid, FilterSelection> GetFilterSelection()
        {
            return _filters;
        }

        public void AddDefaultFilterValue<T>(Guid id, FilterValue<T> filterValue)
        {
            _defaultFilterValues[id] = filterValue;
        }

        public void AddFilterValue<T>(Guid id, FilterValue<T> filterValue)
        {
            _filterValuesCache[id] = filterValue;
        }

        private bool isAllSelected(FilterSelection selection)
        {
            return selection.Type == FilterSelectionEnum.All;
        }

        /// <summary>
        /// Reads the first selected id of the tenants filter; for example, ["42"] gives 42. A
        /// missing tenants filter gives -1. An empty selection makes int.Parse("") throw, which is
        /// logged and also gives -1.
        /// </summary>
        private int TenantId
        {
            get
            {
                try
                {
                    if (!_filters.ContainsKey(BuiltinFilters.TenantsFilter))
                    {
                        return -1;
                    }

                    return int.Parse(_filters[BuiltinFilters.TenantsFilter].SelectedIDs.FirstOrDefault() ?? "");
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex, "Error while extracting TenantId from filters");
                    return -1;
                }
            }
        }

        private static T convert<T>(string value)
        {
            if (typeof(T).IsEnum)
            {
                return (T)Enum.Parse(typeof(T), value);
            }

            if (typeof(T).IsPrimitive)
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }

            T val;
            try
            {
                val = JsonConvert.DeserializeObject<T>(value);
            }
            catch (Exception)
            {
                val = (T)Convert.ChangeType(value, typeof(T));
            }

            return val;
        }

        /// <summary>
        /// Only the three throttled filters map to a change state; any other id yields
        /// NotThrottled.
        /// </summary>
        private ReportThrottlingStateEnum getThrottleTypeByFilterGuid(Guid filterGuid)
        {
            if (filterGuid == BuiltinFilters.PrincipalsFilter)
                return ReportThrottlingStateEnum.PrincipalFilterChanged;
            if (filterGuid == BuiltinFilters.SecurityGroupsFilter)
                return ReportThrottlingStateEnum.SecurityGroupFilterChanged;
            if (filterGuid == BuiltinFilters.SiteCollectionsFilter)
                return ReportThrottlingStateEnum.SiteCollectionFilterChanged;

            return ReportThrottlingStateEnum.NotThrottled;
        }

        /// <summary>
        /// Principals and security groups share MaxNumberOfPrincipalsInReport, site collections use
        /// MaxNumberOfSiteCollectionsInReport, and every other id gets -1. The option is read
        /// synchronously on each call.
        /// </summary>
        private int getThrottleValueByFilterGuid(Guid filterGuid)
        {
            OptionIDEnum? optionId = null;
            if (filterGuid == BuiltinFilters.PrincipalsFilter || filterGuid == BuiltinFilters.SecurityGroupsFilter)
            {
                optionId = OptionIDEnum.MaxNumberOfPrincipalsInReport;
            }

            if (filterGuid == BuiltinFilters.SiteCollectionsFilter)
            {
                optionId = OptionIDEnum.MaxNumberOfSiteCollectionsInReport;
            }

            if (optionId == null)
                return -1;

            return _globalOptionsService.GetOption_Integer(optionId.Value).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Copies the three dictionaries and clones each FilterSelection, so expanding All in the
        /// clone leaves this instance's selections untouched. The cached and default FilterValue
        /// objects themselves are shared, not copied.
        /// </summary>
        public IFilters Clone()
        {
            var filters = new Dictionary<Guid, FilterSelection>(this._filters);
            var filterValues = new Dictionary<Guid, object>(this._filterValuesCache);
            var defaultFilterValues = new Dictionary<Guid, object>(this._defaultFilterValues);

            foreach (var key in filters.Keys.ToList())
            {
                filters[key] = filters[key].Clone() as FilterSelection;
            }

            // The copied caches and defaults are carried over into the clone.
            var clone = new Filters(this._filterService, this._globalOptionsService, filters, this._securityContext, this._cancellationToken);
            foreach (var pair in filterValues)
            {
                clone._filterValuesCache[pair.Key] = pair.Value;
            }
            foreach (var pair in defaultFilterValues)
            {
                clone._defaultFilterValues[pair.Key] = pair.Value;
            }
            return clone;
        }
    }
}

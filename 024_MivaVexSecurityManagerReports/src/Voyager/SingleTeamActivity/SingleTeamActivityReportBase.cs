/*
 * Builds a report for one Microsoft team. loadDataInternal reads the group, tenant and site ids
 * from the current filters and stops early if the caller may not access the site. It then resolves
 * the group's object id, asks the Voyager client for activity using parameters the subclass
 * builds, and passes the response to the subclass's mapReportData. Subclasses resolve channels
 * through getChannelDetails. On first use it builds two case-insensitive channel dictionaries from
 * stored data for _groupDbId. That field is set in loadDataInternal, so channel lookups only work
 * after loading has begun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.Point.Voyager;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Voyager;
using MivaVex.SecurityManager.Reports.Voyager.ViewModel;
using System.Web;
using AutoMapper;

namespace MivaVex.SecurityManager.Reports.Voyager.SingleTeamActivity
{
    public abstract class SingleTeamActivityReportBase<TViewModel, TResult> : VoyagerReportBase<TViewModel, TResult> where TViewModel : class
    {
        protected readonly ITenantService _tenantService;
        protected readonly IPrincipalService _principalService;
        protected readonly ISitesRepository _sitesRepository;
        protected readonly IUnifiedGroupsRepository _groupsRepository;
        protected readonly IMapper _mapper;

        /// <summary>
        /// These are set from the filters on each load, so subclasses can read them while mapping
        /// results, for example to stamp _groupDbId onto rows.
        /// </summary>
        protected int _tenantDbId;
        protected int _siteDbId;
        protected int _groupDbId;

        private Dictionary<string, TeamChannelData> _channelsByChannelId;
        private Dictionary<string, TeamChannelData> _channelsByDisplayName;

        protected SingleTeamActivityReportBase(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository,
            ITenantService tenantService,
            IPrincipalService principalService,
            ISitesRepository sitesRepository,
            IUnifiedGroupsRepository groupsRepository,
            IMapper mapper) : base(voyagerServiceClientFactory, tenantRepository)
        {
            _tenantService = tenantService;
            _principalService = principalService;
            _sitesRepository = sitesRepository;
            _groupsRepository = groupsRepository;
            _mapper = mapper;
            registerFilter(BuiltinFilters.GroupsFilter);
        }

        protected override async Task<TResult> loadDataInternal()
        {
            // First() throws if the filter carries no value, so each of these three filters needs
            // at least one value; any extra values are ignored.
            int groupDbId = _currentFilters.GetFilterValue<int>(BuiltinFilters.GroupsFilter).First();

            _tenantDbId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).First();
            _siteDbId = _currentFilters.GetFilterValue<int>(BuiltinFilters.SiteCollectionsFilter).First();

            _groupDbId = groupDbId;

            // Without access to the site, the report yields default(TResult), which is null for
            // reference result types, and the Voyager service is never called.
            if (!_securityContext.GetSitePermissions(_tenantDbId).CanAccessObject(_siteDbId))
            {
                return default(TResult);
            }

            var group = await _groupsRepository.GetUnifiedGroupByIdAsync(groupDbId, _cancellationToken); 
            Guid groupObjectId = group.GroupObjectID;

            // The Voyager request is keyed by the group's object id, not by its database id.
            var result = await createVoyagerServiceClient().GetSingleTeamActivityReport(createAnalyticsReportParams(groupObjectId));

            return await mapReportData(result.Result);
        }

        protected abstract SingleTeamActivityReportParams createAnalyticsReportParams(Guid groupObjectId);

        protected abstract Task<TResult> mapReportData(SingleTeamActivityReportResult result);

        /// <summary>
        /// Builds both dictionaries once and reuses them on later calls. ToDictionary throws on a
        /// duplicate key, so two channels whose ids or display names differ only by case would fail
        /// here. Channels with an empty object id are left out of the id dictionary but remain
        /// reachable by display name.
        /// </summary>
        private async Task ensureChannelLookups()
        {
            if (_channelsByChannelId != null && _channelsByDisplayName != null)
                return;
            
            var channelData = await _groupsRepository.GetTeamChannelDataByGroupIdAsync(_groupDbId, _cancellationToken);
            _channelsByChannelId = channelData.Where(x => !string.IsNullOrEmpty(x.ChannelObjectId)).ToDictionary(x => x.ChannelObjectId, x => x, StringComparer.OrdinalIgnoreCase);
            _channelsByDisplayName = channelData.ToDictionary(x => x.DisplayName, x => x, StringComparer.OrdinalIgnoreCase);
        }

        protected async Task<TeamChannelData> getChannelDetails(string channelId, string channelDisplayName)
        {
            await ensureChannelLookups();

            // The incoming id is URL-encoded before lookup, so a space in "a b" becomes "a+b", and
            // it must match a stored key in that form. If the id misses, the encoded display name
            // is tried; if both miss, null is returned.
            if (!_channelsByChannelId.TryGetValue(HttpUtility.UrlEncode(channelId), out var channelItem)
                && !_channelsByDisplayName.TryGetValue(HttpUtility.UrlEncode(channelDisplayName), out channelItem))
            {
                return null;
            }

            return channelItem;
        }
    }
}

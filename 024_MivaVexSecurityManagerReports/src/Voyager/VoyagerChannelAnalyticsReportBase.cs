/*
 * Shared loading for Teams channel analytics reports. loadDataInternal reads the date range and
 * tenant and loads the tenant's teams, passing the user's group permissions. It asks Voyager for
 * the Teams overview data, either for those teams or, with global read access, without a team
 * list. It then caches the teams in a case-insensitive dictionary and hands the raw data to the
 * derived mapVoyagerResults. GetTeamPointDetails, GetChannelPointDetails and GetTotalTeamsNumber
 * read the tenant, permissions and team cache set during that load, so they only work during or
 * after it.
 */
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using AutoMapper;
using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using System.Web;
using MivaVex.SecurityManager.Base.Reports;
using System.Collections;
using System.Data;
using MivaVex.SecurityManager.Base.Enums.Reports;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    public abstract class VoyagerChannelAnalyticsReportBase<TViewModel, TReportData>
        : VoyagerReportBase<TViewModel, TReportData> where TViewModel : class
    {
        protected IUnifiedGroupsRepository _unifiedGroupsRepository;
        protected IMapper _mapper;
        /// <summary>
        /// This field, _groupDetails and _tenantId are filled by loadDataInternal and stay null or
        /// 0 until it runs.
        /// </summary>
        protected PointUserGroupPermissions _groupPermissions;
        protected Dictionary<string, UnifiedGroupData> _groupDetails;
        protected int _tenantId;

        protected VoyagerChannelAnalyticsReportBase(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IMapper mapper)
            : base(voyagerServiceClientFactory, tenantRepository)
        {
            _mapper = mapper;
            _unifiedGroupsRepository = unifiedGroupsRepository;

            registerFilter(BuiltinFilters.AnalyticsDateFilter);
        }

        protected override async Task<TReportData> loadDataInternal()
        {
            var client = createVoyagerServiceClient();

            var dateFilter = getAnalyticsDateFilterValue();

            // First() throws if no tenant is in the filters.
            _tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).First();

            _groupPermissions = _securityContext.GetGroupPermissions(_tenantId);

            // For users with global data access show the whole tenant data:
            var getGlobalData = _groupPermissions.HasGlobalReadAccess;

            // The permissions object is passed into the query, and the returned list feeds both
            // the request's id list and the cache below.
            var groupDetails = await _unifiedGroupsRepository.GetTeamsByTenantIdAsync(
                _tenantId, _groupPermissions, _cancellationToken);

            // Without global access, only the group object ids of the returned teams are sent with
            // the request.
            var req = !getGlobalData
                ? client.GetTeamsGeneralOverviewDashboardReport(dateFilter.From, dateFilter.To, groupDetails.Select(x => x.GroupObjectID.ToString()))
                : client.GetTeamsGeneralOverviewDashboardReport(dateFilter.From, dateFilter.To);

            var res = await req;

            // This is built before mapVoyagerResults runs so that overrides can call the lookup
            // helpers. Keys ignore case, so two teams whose ids differ only in case would make
            // ToDictionary throw.
            _groupDetails = groupDetails.ToDictionary(
                keySelector: x => x.GroupObjectID.ToString(),
                elementSelector: y => y,
                comparer: StringComparer.OrdinalIgnoreCase);

            return await mapVoyagerResults(res.Result);
        }

        protected abstract Task<TReportData> mapVoyagerResults(TeamsGeneralOverviewRawData data);

        /// <summary>
        /// Distinct is case-sensitive while the cache is not, so ids "Ab" and "ab" both match one
        /// team and both appear as keys in the result; ids not in the cache are dropped.
        /// </summary>
        protected Dictionary<string, UnifiedGroupData> GetTeamPointDetails(IEnumerable<string> teamIds)
        {
            var result = new Dictionary<string, UnifiedGroupData>();

            teamIds.Distinct().ForEach(teamId =>
            {
                if (_groupDetails.TryGetValue(teamId, out var team))
                {
                    result.Add(teamId, team);
                }
            });

            return result;
        }

        protected async Task<Dictionary<string, TeamChannelData>> GetChannelPointDetails(
            IEnumerable<TeamChannelBasicData> channelData)
        {
            // Channel ids are URL-encoded for this query, and the same encoding is applied when
            // probing the dictionary below.
            var channelDetails = await _unifiedGroupsRepository.GetTeamChannelDataByChannelIdsAsync(
                channelData.Select(x => HttpUtility.UrlEncode(x.ChannelId)), _cancellationToken);
            
            var channelDetailsDictionary = channelDetails.ToDictionary(
                keySelector: x => x.ChannelObjectId,
                elementSelector: y => y,
                comparer: StringComparer.OrdinalIgnoreCase);

            // Loaded once for the tenant and permissions, then searched in memory for each channel
            // that the object-id lookup misses.
            var privateChannelDetails = await _unifiedGroupsRepository.GetTeamPrivateChannelDataAsync(_tenantId,
                _groupPermissions, _cancellationToken);

            var result = new Dictionary<string, TeamChannelData>();

            // DistinctBy keeps one entry per channel id, so result.Add never meets the same key
            // twice.
            foreach (var channel in channelData.DistinctBy(x => x.ChannelId))
            {
                // Handle what happened in Voyager before we started saving the channel object id.
                // This will not work for duplicate private channel names in the same team,
                // but it should handle old reports.

                if (channelDetailsDictionary.TryGetValue(HttpUtility.UrlEncode(channel.ChannelId), out var channelData0))
                {
                    // We have new data that allows resolution by channel object id
                    result.Add(channel.ChannelId, channelData0);
                }
                else if (_groupDetails.TryGetValue(channel.TeamId, out var team))
                {
                    // We have old data that allows resolution by channel display name

                    // Only private channels may have duplicated display names within the same team
                    var channelPointData = privateChannelDetails.FirstOrDefault(y => y.GroupDbId == team.ID && y.DisplayName.Equals(channel.ChannelDisplayName));

                    // A channel found by neither route is left out of the result, so callers must
                    // handle missing keys.
                    if (channelPointData != null)
                    {
                        result.Add(channel.ChannelId, channelPointData);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Counts the teams cached by the last load, so it depends on loadDataInternal having run.
        /// </summary>
        protected int GetTotalTeamsNumber()
        {
            return _groupDetails.Values.Count;
        }
    }
    /// <summary>
    /// Carries the team id, channel id and display name from an activity count row into
    /// GetChannelPointDetails, renaming DisplayName to ChannelDisplayName.
    /// </summary>
    public class TeamChannelBasicData
    {
        public string TeamId { get; set; }
        public string ChannelId { get; set; }
        public string ChannelDisplayName { get; set; }

        public TeamChannelBasicData(TeamsChannelsActivityCounts counts)
        {
            TeamId = counts.TeamId;
            ChannelId = counts.ChannelId;
            ChannelDisplayName = counts.DisplayName;
        }
    }
}

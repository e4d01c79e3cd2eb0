/*
 * Builds a single-team activity dashboard that covers a 30-day range and a 7-day sub-range in one
 * request. The request parameters ask for the top three channels and top three users.
 * mapReportData maps the main result into Last30Days and the sub-range result into Last7Days. Each
 * range gets user details, channel database ids and privacy, and a user-activity percentage. Both
 * ranges come from fixed periods, and this report registers no date filter of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using AutoMapper;

using MivaVex.Point.Voyager;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Voyager.SingleTeamActivity
{
    [ReportDescriptor(ReportTypeEnum.SingleTeamActivityReport, "Single Team Activity Report", "")]
    public class SingleTeamActivityReport : SingleTeamActivityReportBase<SingleTeamActivityViewModel, AnalyticsMultiDateRangeViewModel<SingleTeamActivityViewModel>>
    {
        /// <summary>
        /// One limit is shared by the most-active channels and the most-active users.
        /// </summary>
        private const int ActiveObjectsLimit = 3;

        public SingleTeamActivityReport(IVoyagerServiceClientFactory voyagerServiceClientFactory,
                                        ITenantRepository tenantRepository, ITenantService tenantService,
                                        IPrincipalService principalService,
                                        ISitesRepository sitesRepository,
                                        IUnifiedGroupsRepository groupsRepository,
                                        IMapper mapper) : base(voyagerServiceClientFactory, tenantRepository, tenantService, principalService, sitesRepository, groupsRepository, mapper)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.AnalyticsMultiDateRange;
        }

        protected override ReportStateEnum setReportStateAfterLoad()
        {
            // Only the 30-day range decides the empty state, so an empty 7-day range alone still
            // reports Loaded.
            if (GeneratedData.Last30Days.IsEmpty)
            {
                return ReportStateEnum.Empty;
            }

            return ReportStateEnum.Loaded;
        }


        protected override SingleTeamActivityReportParams createAnalyticsReportParams(Guid groupObjectId)
        {
            // Both ranges come from fixed periods rather than a user-chosen date. The 30-day range
            // becomes the main range and the 7-day range the sub-range.
            DateFilterDTO dateRange = getAnalyticsDateFilterValue(DatePeriodEnum.Last30Days);
            DateFilterDTO dateRangeSub = getAnalyticsDateFilterValue(DatePeriodEnum.Last7Days);

            // TeamId is the group's object id as a Guid string.
            return new SingleTeamActivityReportParams()
            {
                StartDate = dateRange.From,
                EndDate = dateRange.To,
                SubRangeStart = dateRangeSub.From,
                SubRangeEnd = dateRangeSub.To,
                MostActiveChannelsLimit = ActiveObjectsLimit,
                MostActiveUsersLimit = ActiveObjectsLimit,
                TeamId = groupObjectId.ToString()
            };
        }

        protected override async Task<AnalyticsMultiDateRangeViewModel<SingleTeamActivityViewModel>> mapReportData(SingleTeamActivityReportResult result)
        {
            AnalyticsMultiDateRangeViewModel<SingleTeamActivityViewModel> multiRangeResult = new AnalyticsMultiDateRangeViewModel<SingleTeamActivityViewModel>();
            // The two ranges are mapped one after the other, each with its own user, channel and
            // site lookups.
            multiRangeResult.Last30Days = await mapData(result);
            multiRangeResult.Last7Days = await mapData(result.SubRangeResult);

            return multiRangeResult;
        }

        protected async Task<SingleTeamActivityViewModel> mapData(SingleTeamActivityReportResult result)
        {
            SingleTeamActivityViewModel res = _mapper.Map<SingleTeamActivityReportResult, SingleTeamActivityViewModel>(result);
            // The mapped most-active users are passed to the shared SetupUserDetails helper with
            // the tenant and principal services and the tenant database id.
            await SetupUserDetails(_tenantService, _principalService, res.MostActiveUsers, _tenantDbId);
            await setupChannelPointDetails(res.MostActiveChannels);

            // The percentage uses this range's unique active user count against a one-element list
            // holding only this report's site database id.
            res.UserActivityPercentage = await UserActivityDashboardReport.CalculateUserActivityPercentage(_sitesRepository, _tenantDbId, new List<int> { _siteDbId }, result.UniqueActiveUsersCount, _cancellationToken);

            return res;
        }

        /// <summary>
        /// Updates the channel view models in place, awaiting one detail lookup per channel in
        /// sequence.
        /// </summary>
        private async Task setupChannelPointDetails(IEnumerable<TeamsActivityTopActiveChannelViewModel> channelData)
        {
            foreach (var channel in channelData)
            {
                // Looks up a channel by both its channel id and its display name.
                var channelDetails = await getChannelDetails(channel.ChannelId, channel.DisplayName);

                // Skips a channel without details, leaving only that channel with no database id
                // or privacy.
                if (channelDetails == null)
                {
                    continue;
                }

                // Copies the stored database id and privacy onto the channel row.
                channel.DatabaseId = channelDetails.ChannelDbId;
                channel.ChannelPrivacy = channelDetails.Privacy;
            }
        }
    }
}

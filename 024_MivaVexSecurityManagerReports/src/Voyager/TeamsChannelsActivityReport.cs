using AutoMapper;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    /// <summary>
    /// Message activity per channel: each channel of the teams overview data that resolves to a
    /// stored channel of a visible team becomes one row, grouped under its team, most messages
    /// first.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.TeamsChannelsActivity, "Microsoft Teams Activity - Channels", "",
        ReportTags = new ReportTagEnum[] { ReportTagEnum.TeamsCollaboration })]
    public class TeamsChannelsActivityReport : VoyagerChannelAnalyticsReportBase<ChannelActivityViewModel, IEnumerable<ChannelActivityViewModel>>
    {
        public TeamsChannelsActivityReport(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IMapper mapper)
            : base(voyagerServiceClientFactory, tenantRepository, unifiedGroupsRepository, mapper)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
        }

        protected override async Task<IEnumerable<ChannelActivityViewModel>> mapVoyagerResults(TeamsGeneralOverviewRawData data)
        {
            // Null counts give an empty report rather than an error.
            var channelCounts = data.ChannelMessageCounts ?? new List<TeamsChannelsActivityCounts>();

            // All channels are resolved together, and the result is keyed by channel id for the
            // lookups below.
            var channelsDetailsDictionary = await GetChannelPointDetails(channelCounts.Select(x => new TeamChannelBasicData(x)));

            var result = new List<ChannelActivityViewModel>();
            // Channels that resolve to no stored channel, or whose team the user may not see, are
            // left out.
            foreach (var channel in channelCounts)
            {
                if (!channelsDetailsDictionary.TryGetValue(channel.ChannelId, out var channelDetails) ||
                    !_groupDetails.TryGetValue(channel.TeamId, out var team))
                {
                    continue;
                }

                // GroupName and SiteType come from the team entry, while the rest comes from the
                // stored channel details.
                result.Add(new ChannelActivityViewModel
                {
                    DatabaseId = channelDetails.ChannelDbId,
                    Name = channelDetails.DisplayName,
                    ChannelPrivacy = channelDetails.Privacy,
                    GroupDbId = channelDetails.GroupDbId,
                    GroupName = team.Title,
                    SiteType = team.SiteType,
                    Messages = channel.TotalMessages,
                    ActiveUsers = channel.ActiveUsers?.Count ?? 0
                });
            }

            // The sort is stable, so channels with equal message counts keep the order of the
            // service data.
            return result.OrderByDescending(x => x.Messages).ToList();
        }
    }
}

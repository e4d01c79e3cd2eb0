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
    /// Message activity per team: the channel counts of the teams overview data are summed per
    /// team, and each team the user may see becomes one row, most messages first.
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.TeamsActivity, "Microsoft Teams Activity - Teams", "",
        ReportTags = new ReportTagEnum[] { ReportTagEnum.TeamsCollaboration })]
    public class TeamsActivityReport : VoyagerChannelAnalyticsReportBase<TeamsActivityViewModel, IEnumerable<TeamsActivityViewModel>>
    {
        public TeamsActivityReport(
            IVoyagerServiceClientFactory voyagerServiceClientFactory,
            ITenantRepository tenantRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IMapper mapper)
            : base(voyagerServiceClientFactory, tenantRepository, unifiedGroupsRepository, mapper)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
        }

        protected override Task<IEnumerable<TeamsActivityViewModel>> mapVoyagerResults(TeamsGeneralOverviewRawData data)
        {
            // A team's active users are merged over its channels, so a user posting in two
            // channels of one team counts once.
            var teamCounts = (from x in data.ChannelMessageCounts ?? new List<TeamsChannelsActivityCounts>()
                              group x by x.TeamId into x
                              select new TeamsActivityCounts
                              {
                                  TeamId = x.Key,
                                  TotalMessages = x.Sum(y => y.TotalMessages),
                                  ActiveUsers = new HashSet<string>(x.SelectMany(y => y.ActiveUsers ?? new HashSet<string>()))
                              }).ToList();

            var teamsDetailsDictionary = GetTeamPointDetails(teamCounts.Select(x => x.TeamId));

            // Teams outside the user's visible teams have no details and are left out.
            IEnumerable<TeamsActivityViewModel> result = teamCounts
                .Where(x => teamsDetailsDictionary.ContainsKey(x.TeamId))
                .Select(x =>
                {
                    var team = teamsDetailsDictionary[x.TeamId];
                    return new TeamsActivityViewModel
                    {
                        DatabaseId = team.ID,
                        Name = team.Title,
                        SiteType = team.SiteType,
                        Privacy = team.Visibility,
                        Messages = x.TotalMessages,
                        ActiveUsers = x.ActiveUsers.Count
                    };
                })
                .OrderByDescending(x => x.Messages)
                .ToList();

            return Task.FromResult(result);
        }
    }
}

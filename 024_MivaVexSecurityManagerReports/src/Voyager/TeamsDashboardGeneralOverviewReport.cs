/*
 * Builds the Teams general overview dashboard from raw per-channel message counts. It ranks teams
 * and channels by message total, looks up database ids and names for the top five of each, maps
 * the weekday message distribution, and counts inactive teams. mapVoyagerResults drives the whole
 * flow. It uses GetTeamPointDetails synchronously and awaits GetChannelPointDetails.
 * getInactiveTeamsCount loads site and tenant data concurrently and classifies each team site
 * through getActivityTypeForSite. Teams or channels with no match in a lookup keep only their
 * counts.
 */
using AutoMapper;
using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Extensions;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.Voyager;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Filters.DTOs;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.Voyager
{
    [ReportDescriptor(ReportTypeEnum.TeamsDashboardGeneralOverview, "General Overview", "")]
    public class TeamsDashboardGeneralOverviewReport : VoyagerChannelAnalyticsReportBase<
                                                                TeamsDashboardGeneralOverviewViewModel,
                                                                TeamsDashboardGeneralOverviewViewModel>
    {
        /// <summary>
        /// Used only by getInactiveTeamsCount to load site activity, the installation date and the
        /// inactivity threshold.
        /// </summary>
        private readonly ISitesRepository _sitesRepository;
        private readonly ITenantService   _tenantService;
        private readonly IGlobalOptionsService _globalOptionsService;

        public TeamsDashboardGeneralOverviewReport(
          IVoyagerServiceClientFactory voyagerServiceClientFactory, 
          ITenantRepository tenantRepository, 
          IUnifiedGroupsRepository unifiedGroupsRepository, 
          ISitesRepository sitesRepository, 
          ITenantService tenantService, 
          IGlobalOptionsService globalOptionsService, 
          IMapper mapper) 
          : base(voyagerServiceClientFactory, tenantRepository, unifiedGroupsRepository, mapper)
        {
            _sitesRepository = sitesRepository;
            _tenantService = tenantService;
            _globalOptionsService = globalOptionsService;
            ReportSettings.ControlType = ReportControlTypeEnum.Chart_DoubleLine;
        }

        protected override async Task<TeamsDashboardGeneralOverviewViewModel> 
          mapVoyagerResults(TeamsGeneralOverviewRawData data)
        {
            // Channel rows are grouped per team, message totals are summed and active users are
            // merged into a set, so a user active in several channels of one team counts once. For
            // example, channels with users {a,b} and {b,c} give 3 active users. The five teams
            // with the most messages are kept.
            IEnumerable<TeamsActivityCounts> top5Team =
              (from x in data.ChannelMessageCounts
               group x by x.TeamId into x
               select new TeamsActivityCounts
               {
                   TeamId = x.Key,
                   TotalMessages = x.Sum(y => y.TotalMessages),
                   ActiveUsers = x.SelectMany(y => y.ActiveUsers).ToHashSet()
               }).OrderByDescending(x => x.TotalMessages).Take(5);

            var teamsDetailsDictionary = GetTeamPointDetails(top5Team.Select(x => x.TeamId));

            var teamsViewModel = top5Team.Select(x =>
            {
                var teamViewModel = new TeamsActivityViewModel
                {
                    ActiveUsers = x.ActiveUsers.Count,
                    Messages = x.TotalMessages
                };

                // A team with no entry in the details dictionary keeps a default DatabaseId and
                // Name.
                if (teamsDetailsDictionary.TryGetValue(x.TeamId, out var unifiedGroupData))
                {
                    teamViewModel.DatabaseId = unifiedGroupData.ID;
                    teamViewModel.Name = unifiedGroupData.Title;
                }

                return teamViewModel;
            }).ToList();

            // Channels are ranked on their own rows, independently of the team ranking, so a top
            // channel may belong to a team outside the top five.
            var top5Channels =
              data.ChannelMessageCounts.OrderByDescending(x => x.TotalMessages).Take(5);

            // Details are keyed by ChannelId, which the matching step below relies on.
            var channelsDetailsDictionary = await GetChannelPointDetails(
              top5Channels.Select(x => new TeamChannelBasicData(x)));

            var topChannelsViewModel = top5Channels.Select(x =>
            {
                var channelViewModel = new ChannelActivityViewModel
                {
                    ActiveUsers = x.ActiveUsers.Count,
                    Messages = x.TotalMessages
                };

                if (channelsDetailsDictionary.TryGetValue(x.ChannelId, out var channelDetails))
                {
                    channelViewModel.GroupDbId = channelDetails.GroupDbId;
                    channelViewModel.DatabaseId = channelDetails.ChannelDbId;
                    channelViewModel.Name = channelDetails.DisplayName;
                    channelViewModel.ChannelPrivacy = channelDetails.Privacy;
                }

                return channelViewModel;
            }).ToList();

            int inactiveTeamsCount = await getInactiveTeamsCount();

            return new TeamsDashboardGeneralOverviewViewModel()
            {
                TopTeams = teamsViewModel,
                TopChannels = topChannelsViewModel,
                MessagesByWeekDay = _mapper.Map<SiteVisitsWeeklyDistributionViewModel>(
                  data.MessagesByDayDistribution),
                InactiveTeamsCount = inactiveTeamsCount
            };
        }

        /// <summary>
        /// Counts team sites that are neither deleted nor archived and whose combined activity
        /// classifies as Inactive. Nothing is counted until the tenant's first installation date
        /// plus the InactiveContentDays option lies in the past. For example, an installation 10
        /// days ago with the option set to 30 puts the threshold 20 days ahead, so the result is 0.
        /// </summary>
        private async Task<int> getInactiveTeamsCount()
        {
            PointUserSitePermissions permissions = _securityContext.GetSitePermissions(_tenantId);
            var siteDetailsTask = _sitesRepository.GetAllSiteInfosAsync(_tenantId, permissions,
              _cancellationToken);
            var tenantInfoTask = _tenantService.GetTenantByDatabaseId(_tenantId);

            // Both queries run concurrently. Reading Result afterwards does not block because both
            // tasks have completed.
            await Task.WhenAll(siteDetailsTask, tenantInfoTask);

            var teams = siteDetailsTask.Result.Where(x =>x.SiteType.IsTeam());
            // A missing installation date yields default(DateTime), which makes the threshold
            // already passed.
            DateTime overviewStartDate = tenantInfoTask.Result.FirstInstallationDate.GetValueOrDefault();
            double notification = await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDays);
            DateTime filterTimeSpan = overviewStartDate.AddDays(notification);
            DateTime todaysDate = DateTime.Now;

            int inactiveTeams = 0;

            foreach (var site in teams)
            {
                // The date comparison is the same for every site, so before the threshold it
                // rejects all of them.
                if (!site.State.IsDeletedOrArchived())
                    if (filterTimeSpan < todaysDate)
                        if (getActivityTypeForSite(site) == ActivityTypeEnum.Inactive)
                        {
                            inactiveTeams += 1;
                        }
            }
            return inactiveTeams;
        }

        /// <summary>
        /// Merges the SharePoint, Exchange and Teams last-activity dates into one active flag,
        /// which counts as active if any workload is active. Exchange is marked as having a
        /// workload except for SharedWithTeams sites, and Teams only for team site types. The flag
        /// and KeepUntilDate then choose the activity type.
        /// </summary>
        private ActivityTypeEnum getActivityTypeForSite(SiteInfo site)
        {
            ActivityDateTime sharePointActivity = new ActivityDateTime(site.SharePointLastActivity);
            ActivityDateTime exchangeActivity   = new ActivityDateTime(site.ExchangeLastActivity, hasWorkload: site.SiteType != SiteTypeEnum.SharedWithTeams);
            ActivityDateTime teamsActivity      = new ActivityDateTime(site.TeamsLastActivity, hasWorkload: site.SiteType.IsTeam());

            return ActivityUtils.GetActivityTypeEnumValue(BoolUtils.Any(sharePointActivity.IsActive,
                                                                        exchangeActivity.IsActive,
                                                                        teamsActivity.IsActive),
                                                          site.KeepUntilDate);
        }
    }
}

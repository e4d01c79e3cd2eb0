/*
 * Builds a three-level tree for the tenant in the filter: teams, then their private channels, then
 * each channel's users. Teams, active private-channel rows and channel users are all loaded under
 * the current user's group permissions. The channel rows do two jobs: they keep only the teams
 * that have a private channel, and, grouped by team id, they are attached as channel nodes under
 * each team. Users are mapped with their team and channel names stamped on, and are ordered owners
 * first, then by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.GroupsAndTeamsReports
{
    [ReportDescriptor(
          ReportTypeEnum.TeamsWithPrivateChannelsReport
        , "Microsoft Teams with Private Channels"
        , "$Resources:Reports.ReportDescription.TeamsWithPrivateChannels"
        , ReportTagEnum.GroupsAndTeams
        , AutoGenerateReportInWizard = true)]
    public class TeamsWithPrivateChannels : ReportBase<TeamsWithPrivateChannelsViewModel, TeamsWithPrivateChannelsViewModel>
    {
        private readonly IUnifiedGroupsService _unifiedGroupsService;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly IMapper _mapper;

        public TeamsWithPrivateChannels(IUnifiedGroupsService unifiedGroupsService, ITenantRepository tenantRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository, IMapper mapper) : base(tenantRepository)
        {
            _unifiedGroupsService = unifiedGroupsService;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.TreeList;
        }


        protected override async Task<TeamsWithPrivateChannelsViewModel> loadDataInternal()
        {
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var currentUserGroupPermissions = _securityContext.GetGroupPermissions(tenantId);
            // This call and the channel query pass the same permission set, so teams and channels
            // cover the same visible groups.
            var teams = await _unifiedGroupsRepository.GetTeamsByTenantIdAsync(tenantId, currentUserGroupPermissions, _cancellationToken);

            var teamsPrivateChannelsData =
                await _unifiedGroupsRepository.GetTeamPrivateChannelDataAsync(tenantId, currentUserGroupPermissions, _cancellationToken, SiteStateEnum.Active);

            var privateChannelUsers =
                await _unifiedGroupsService.GetPrivateChannelUsers(tenantId, teamsPrivateChannelsData, _securityContext);

            // The set filters the teams, and the dictionary gives each team its own channel rows.
            // For example, rows for groups 7, 7 and 9 give the set {7, 9} and the dictionary 7 →
            // two rows, 9 → one row.
            var teamsWithPrivateChannels = new HashSet<int>(teamsPrivateChannelsData.Select(c => c.GroupDbId));
            var privateChannelsGroupByTeam = teamsPrivateChannelsData
                .GroupBy(c => c.GroupDbId)
                .ToDictionary(g => g.Key, g => g.ToList());

            var treeViewData = new TeamsWithPrivateChannelsViewModel
            {
                Children = new List<TreeListData>()
            };

            // Team nodes keep the order in which the repository returned the teams. They are added
            // to the root before they get children; this works because the loop below fills these
            // same node objects.
            var teamsViewModel = _mapper.Map<IEnumerable<TeamsWithPrivateChannelsViewModel>>(teams.Where(t => teamsWithPrivateChannels.Contains(t.ID))).ToList();
            treeViewData.Children.AddRange(teamsViewModel);

            foreach (var teamNode in teamsViewModel)
            {
                // A team node whose DatabaseId has no channel rows is skipped and gets no channel
                // children.
                if (!privateChannelsGroupByTeam.TryGetValue(teamNode.DatabaseId, out var channelData))
                {
                    continue;
                }

                var channelViewModel = _mapper.Map<IEnumerable<TeamsWithPrivateChannelsViewModel>>(channelData)
                    .OrderBy(c=>c.Name)
                    .ToList();

                foreach (var channelNode in channelViewModel)
                {
                    // A channel with no entry in the users map is still added under its team, just
                    // with no user children.
                    if (!privateChannelUsers.TryGetValue(channelNode.DatabaseId, out var users))
                    {
                        continue;
                    }

                    var userModels = new List<TeamsWithPrivateChannelsViewModel>();
                    foreach (var user in users)
                    {
                        // AfterMap runs after each user is mapped and copies the current team and
                        // channel names onto the user node, so each leaf row carries its parents'
                        // names.
                        var userModel = _mapper.Map<TeamChannelUser, TeamsWithPrivateChannelsViewModel>(user, opt => 
                            opt.AfterMap((src, dest) =>
                            {
                                dest.GroupName = teamNode.Name; 
                                dest.ChannelName = channelNode.Name;
                            }));
                        
                        userModels.Add(userModel);
                    }

                    // OrderByDescending on IsOwner puts true before false, so owners come first,
                    // and within each group users are ordered by name.
                    channelNode.Children.AddRange(userModels.OrderByDescending(user => user.IsOwner).ThenBy(user => user.Name));

                }

                teamNode.Children.AddRange(channelViewModel);
            }

            return treeViewData;
        }

    }
}

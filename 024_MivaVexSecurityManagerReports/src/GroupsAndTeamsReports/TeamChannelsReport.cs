/*
 * Lists the channels of a single group taken from the groups filter. The repository data is mapped
 * to grid rows and sorted by channel name. The grid allows only single selection.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Business.Enums;

namespace MivaVex.SecurityManager.Reports.GroupsAndTeamsReports
{
    [ReportDescriptor(ReportTypeEnum.TeamChannels, "Channels", "$Resources:Business,Reports.ReportDescription.TeamChannelsReportDescription",
        ReportExportName = "Team Channels", SelectionType = GridSelectionTypeEnum.Single)]
    public class TeamChannelsReport : ReportBase<TeamChannelGridViewModel, IEnumerable<TeamChannelGridViewModel>>
    {
        private readonly IUnifiedGroupsRepository _groupsRepository;
        private readonly IMapper _mapper;

        public TeamChannelsReport(ITenantRepository tenantRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository,
            IMapper mapper) : base(tenantRepository)
        {
            _groupsRepository = unifiedGroupsRepository;
            _mapper = mapper;

            registerFilter(BuiltinFilters.GroupsFilter);
            ReportSettings.ControlType = ReportControlTypeEnum.View;
        }

        protected override async Task<IEnumerable<TeamChannelGridViewModel>> loadDataInternal()
        {
            // Only the first selected group is used, and with no selection FirstOrDefault passes 0
            // to the repository.
            var groupId = _currentFilters.GetFilterValue<int>(BuiltinFilters.GroupsFilter).FirstOrDefault();

            var channelInfos = await _groupsRepository.GetTeamChannelDataByGroupIdAsync(groupId, _cancellationToken);

            // Rows are sorted by name with the default string comparison, and no actions are
            // attached in this report.
            return _mapper.Map<IEnumerable<TeamChannelGridViewModel>>(channelInfos)
                .OrderBy(c => c.Name);
        }
    }
}

/*
 * Lists the users of one Teams channel as grid rows. loadDataInternal takes the tenant and channel
 * IDs from the current filters. It asks the groups service for that channel's users, passing the
 * caller's security context, and maps them to grid view models. The report allows single-row
 * selection.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.GroupsAndTeamsReports
{
    [ReportDescriptor(ReportTypeEnum.PrivateChannelMemberships, "Channel Memberships", "", SelectionType = GridSelectionTypeEnum.Single)]
    public class PrivateChannelMembershipsReport : ReportBase<PrivateChannelMembershipsGridViewModel, IEnumerable<PrivateChannelMembershipsGridViewModel>>

    {
        private readonly IUnifiedGroupsService _groupsService;
        private readonly IMapper _mapper;
        public PrivateChannelMembershipsReport(ITenantRepository tenantRepository, IUnifiedGroupsService groupsService,IMapper mapper) : base(tenantRepository)
        {
            _groupsService = groupsService;
            _mapper = mapper;
            // No filters are registered in this constructor, though loadDataInternal reads the
            // tenant and team channel filters.
            ReportSettings.ControlType = ReportControlTypeEnum.Standard;
        }

        protected override async Task<IEnumerable<PrivateChannelMembershipsGridViewModel>> loadDataInternal()
        {
            // Only the first selected tenant is used; with none the ID is 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

            // Only the first selected channel is used; with none the ID is 0.
            var teamChannelId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TeamChannelFilter).FirstOrDefault();

            // The security context is passed to the service along with the IDs, leaving any
            // narrowing of the user list to the service.
            var teamChannelUsers = await _groupsService.GetPrivateChannelUsers(tenantId, teamChannelId, _securityContext);

            // The whole user sequence is mapped in one call with no filtering here, so the grid
            // shows exactly what the service returned.
            return _mapper.Map<IEnumerable<TeamChannelUser>, IEnumerable<PrivateChannelMembershipsGridViewModel>>(teamChannelUsers);
        }
    }
}

/*
 * Lists the members of the built-in Everyone role for the tenant chosen in the filter, shown as a
 * grid sorted by name. loadDataInternal passes that fixed role to loadRbsRolesData. That method
 * asks the roles service for the role's members, maps them to tree view models and sorts them.
 */
using AutoMapper;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.Interfaces;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.ManageAccess;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.ManageAccess
{
    [ReportSecurity(PointRBSBasePermissionsEnum.ManageAccess)]
    [ReportDescriptor(ReportTypeEnum.MivaVexPointCollaborators, "MivaVex Point Collaborators", SelectionType = GridSelectionTypeEnum.None)]
    public class PointCollaboratorsOverviewReport : ReportBase<PointUsersTreeViewModel, IEnumerable<PointUsersTreeViewModel>>
    {
        private readonly IPointRolesService _pointRolesService;
        private readonly IMapper _mapper;

        public PointCollaboratorsOverviewReport(IPointRolesService pointRolesService, ITenantRepository tenantRepository, IMapper mapper) : base(tenantRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
            _pointRolesService = pointRolesService;
            _mapper = mapper;
        }

        protected override async Task<IEnumerable<PointUsersTreeViewModel>> loadDataInternal()
        {
            return await loadRbsRolesData(PointRBSDefaultRolesEnum.Everyone);
        }

        private async Task<IEnumerable<PointUsersTreeViewModel>> loadRbsRolesData(PointRBSDefaultRolesEnum rbsRole)
        {
            // An empty tenant filter gives tenant id 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // The service takes a list of role ids and returns a map keyed by role id; only the
            // one requested role is asked for here.
            var roleGroupMap = await _pointRolesService.GetRoleMembers(new List<int>() { (int)rbsRole }, tenantId);

            // When the map has no entry for the role, an empty list is returned instead of an
            // error.
            if (!roleGroupMap.ContainsKey((int)rbsRole) || !roleGroupMap.TryGetValue((int)rbsRole, out var bucket))
            {
                return new List<PointUsersTreeViewModel>();
            }

            // OrderBy is deferred, so the sort runs when the caller enumerates the result.
            var result = _mapper.Map<IEnumerable<PointUsersTreeViewModel>>(bucket).OrderBy(x => x.Name);

            return result;
        }
    }
}

/*
 * Builds a tree of the members of the SharePointRoot role under an empty root node, and the report
 * uses no control type. Last login times are fetched once and passed to both base-class steps:
 * loading the role's members and resolving group members in that response. The resolved response
 * then becomes the root's children.
 */
using AutoMapper;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports.Interfaces;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.ManageAccess;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.ManageAccess
{
    [ReportSecurity(PointRBSBasePermissionsEnum.ManageAccess)]
    [ReportDescriptor(ReportTypeEnum.MivaVexPointExchangeAdmins, "MivaVex Point Exchange Admins")]
    public class PointExchangeAdminsReport : PointUsersBaseReport<PointUsersTreeViewModel, PointUsersTreeViewModel>
    { 
        public PointExchangeAdminsReport(IPointRolesService pointRolesService, ITenantRepository tenantRepository, IPrincipalRepository principalRepository, IMapper mapper) : base(pointRolesService, tenantRepository, principalRepository, mapper)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.None;
        }

        protected override async Task<PointUsersTreeViewModel> loadDataInternal()
        {
            var loginTimes = await _principalRepository.GetLastUserLoginTimes(null);

            // The root node holds no data of its own; it only carries the role members as
            // children.
            var rootNode = new PointUsersTreeViewModel();
          
            var response = await loadRbsRolesData(PointRBSDefaultRolesEnum.SharePointRoot, loginTimes);

            // Called on the response before it is attached to the root, reusing the same login
            // times.
            resolveGroupMembers(response, loginTimes);

            rootNode.Children.AddRange(response);

            return rootNode;
        }
    }
}

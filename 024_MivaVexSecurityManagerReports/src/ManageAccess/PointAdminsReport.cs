using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.DTO.FilterModels;
using MivaVex.SecurityManager.Base.Exceptions.Generic;
using MivaVex.SecurityManager.Base.Helpers.Union;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.Storage;
using MivaVex.SecurityManager.Base.ViewModels.ViewModels.ManageAccess;
using MivaVex.SecurityManager.Business.Models.CustomModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.ManageAccess;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Base.BaseModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Principal;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Filters;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.ManageAccess
{
    /// <summary>
    /// Both point-role reports are gated by the same view permission.
    /// </summary>
    [ReportSecurity(PointRBSBasePermissionsEnum.ManageAccess_ViewReport)]
    [ReportDescriptor(ReportTypeEnum.PointAdminsStats, "MivaVex Point Admins", "")]
    public class PointAdminsReport :
        PointUsersBaseReport<PointUsersTreeViewModel, PointUsersTreeViewModel>
    {

        #region Fields and Constructor

        /// <remarks>
        /// Note that this report is TreeGrid type, but will do a single asynchronous call to resolve ALL groups, and then use memory objects.
        /// This is done this way for speed, not only because server memory calls are faster, but primarily because we need the ability to deal with custom SPG's in a tree view,
        /// which we must load all at once for that to happen properly.
        /// </remarks>
        public PointAdminsReport(IPointRolesService pointRolesService, ITenantRepository tenantRepository, IPrincipalRepository principalRepository, IMapper mapper) : base(pointRolesService, tenantRepository, principalRepository, mapper)
        {
            // Shown both as a grid and as a report view.
            ReportSettings.ControlType = ReportControlTypeEnum.GridAndReportView;
        }

        #endregion

        #region Overrides

        /// <remarks>
        /// Note that this report is TreeGrid type, but will do a single asynchronous call to resolve ALL groups, and then use memory objects.
        /// This is done this way for speed, not only because server memory calls are faster, but primarily because we need the ability to deal with custom SPG's in a tree view,
        /// which we must load all at once for that to happen properly.
        /// </remarks>
        protected override async Task<PointUsersTreeViewModel> loadDataInternal()
        {
            // Login times are read once and passed to both loading and member expansion, so every
            // node, direct or nested, uses the same snapshot.
            Dictionary<int, System.DateTime> loginTimes = await _principalRepository.GetLastUserLoginTimes();
            var rootNode = new PointUsersTreeViewModel();
            // This report lists only the administrator role; the viewers report differs only in
            // the role passed here.
            var nodesList = await loadRbsRolesData(PointRBSDefaultRolesEnum.FarmAdmin, loginTimes);

            // Must follow loadRbsRolesData, which builds the members cache this call reads.
            resolveGroupMembers(nodesList, loginTimes);

            // The root node is an empty holder; only its children are real principals.
            rootNode.Children.AddRange(nodesList);
            return rootNode;
        }
        #endregion
    }

    /// <summary>
    /// Same flow as the admins report, for the global viewer role.
    /// </summary>
    [ReportSecurity(PointRBSBasePermissionsEnum.ManageAccess_ViewReport)]
    [ReportDescriptor(ReportTypeEnum.PointViewersStats, "MivaVex Point Global Viewers", "")]
    public class PointViewersReport :
        PointUsersBaseReport<PointUsersTreeViewModel, PointUsersTreeViewModel>
    {

        #region Fields and Constructor

        /// <remarks>
        /// Note that this report is TreeGrid type, but will do a single asynchronous call to resolve ALL groups, and then use memory objects.
        /// This is done this way for speed, not only because server memory calls are faster, but primarily because we need the ability to deal with custom SPG's in a tree view,
        /// which we must load all at once for that to happen properly.
        /// </remarks>
        public PointViewersReport(IPointRolesService pointRolesService, ITenantRepository tenantRepository, IPrincipalRepository principalRepository, IMapper mapper) : base(pointRolesService, tenantRepository, principalRepository, mapper)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.GridAndReportView;
        }

        #endregion

        #region Overrides

        /// <remarks>
        /// Note that this report is TreeGrid type, but will do a single asynchronous call to resolve ALL groups, and then use memory objects.
        /// This is done this way for speed, not only because server memory calls are faster, but primarily because we need the ability to deal with custom SPG's in a tree view,
        /// which we must load all at once for that to happen properly.
        /// </remarks>
        protected override async Task<PointUsersTreeViewModel> loadDataInternal()
        {
            // One snapshot of login times, shared by direct and nested nodes.
            Dictionary<int, System.DateTime> loginTimes = await _principalRepository.GetLastUserLoginTimes();
            var rootNode = new PointUsersTreeViewModel();
            var nodesList = await loadRbsRolesData(PointRBSDefaultRolesEnum.GlobalViewer, loginTimes);

            // Relies on the cache set up by the loadRbsRolesData call just above.
            resolveGroupMembers(nodesList, loginTimes);

            rootNode.Children.AddRange(nodesList);
            return rootNode;
        }

        #endregion
    }


}

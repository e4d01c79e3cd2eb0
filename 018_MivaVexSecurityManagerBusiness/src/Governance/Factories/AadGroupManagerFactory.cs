/*
 * Keeps the repositories and services an AadGroupManager needs and, on each Create call, builds a
 * manager bound to the caller's security context. The injected dependencies are shared by every
 * manager it creates. The Graph group loader is obtained from the given authentication context on
 * each call.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;

namespace MivaVex.SecurityManager.Business.Governance.Factories
{
    public class AadGroupManagerFactory : IAadGroupManagerFactory
    {
        private readonly IUnifiedGroupsRepository _groupsRepository;
        private readonly IPrincipalService _principalService;
        private readonly ISecurityGroupsRepository _securityGroupsRepository;
        private readonly IPointRolesService _pointRolesService;
        private readonly ISitesRepository _sitesRepository;

        public AadGroupManagerFactory(IUnifiedGroupsRepository groupsRepository, IPrincipalService principalService, 
            ISecurityGroupsRepository securityGroupsRepository, IPointRolesService pointRolesService, ISitesRepository sitesRepository)
        {
            _groupsRepository = groupsRepository;
            _principalService = principalService;
            _securityGroupsRepository = securityGroupsRepository;
            _pointRolesService = pointRolesService;
            _sitesRepository = sitesRepository;
        }

        /// <summary>
        /// Nothing is stored between calls, so two calls with the same contexts yield two separate
        /// managers. The loader comes from GraphLoaderFactory for this authentication context, and
        /// the five injected dependencies are passed along unchanged.
        /// </summary>
        public IAadGroupManager Create(IPointAuthenticationContext authenticationContext, IPointSecurityContext pointSecurityContext)
        {
            var graphGroupManager = GraphLoaderFactory.GetGraphLoader<IGraphGroupManager>(authenticationContext);
            return new AadGroupManager(pointSecurityContext, graphGroupManager, _groupsRepository, _principalService, 
                _securityGroupsRepository, _pointRolesService, _sitesRepository);
        }
    }
}

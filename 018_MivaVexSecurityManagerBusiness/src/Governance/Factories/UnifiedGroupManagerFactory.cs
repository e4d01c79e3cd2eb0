/*
 * Keeps the repositories and services a UnifiedGroupManager needs, including the task repository,
 * and on each Create call builds a manager bound to the caller's security context. The injected
 * dependencies are shared by every manager it creates.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;

namespace MivaVex.SecurityManager.Business.Governance.Factories
{
    public class UnifiedGroupManagerFactory : IUnifiedGroupManagerFactory
    {
        private readonly IUnifiedGroupsRepository _groupsRepository;
        private readonly IPointRolesService _pointRolesService;
        private readonly IPrincipalService _principalService;
        private readonly ITaskRepository _taskRepository;
        private readonly ISitesRepository _sitesRepository;

        public UnifiedGroupManagerFactory(IUnifiedGroupsRepository groupsRepository, IPointRolesService pointRolesService,
            IPrincipalService principalService, ITaskRepository taskRepository, ISitesRepository sitesRepository)
        {
            _groupsRepository = groupsRepository;
            _pointRolesService = pointRolesService;
            _principalService = principalService;
            _taskRepository = taskRepository;
            _sitesRepository = sitesRepository;
        }

        /// <summary>
        /// A new manager is built per call. Its Graph group loader is obtained from this
        /// authentication context, while the repositories and services are the same instances for
        /// every caller.
        /// </summary>
        public IUnifiedGroupManager Create(IPointAuthenticationContext authenticationContext, IPointSecurityContext pointSecurityContext)
        {
            var graphGroupManager = GraphLoaderFactory.GetGraphLoader<IGraphGroupManager>(authenticationContext);
            return new UnifiedGroupManager(pointSecurityContext, graphGroupManager, _groupsRepository, _pointRolesService, _principalService, 
                _taskRepository, _sitesRepository);
        }
    }
}

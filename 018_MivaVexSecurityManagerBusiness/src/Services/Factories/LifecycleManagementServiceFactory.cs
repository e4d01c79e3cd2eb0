/*
 * Builds an ILifecycleManagementService for a given authentication and security context.
 * Repositories and factories are injected once and shared by every service it creates. Create
 * obtains a graph group manager for the context, builds a permissions service and a unified group
 * manager from their own factories with the same two contexts, and passes all of these into a new
 * LifecycleManagementService.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Governance.Factories;
using MivaVex.SecurityManager.Business.Governance.SharePointCrawlerFactory;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;

namespace MivaVex.SecurityManager.Business.Services.Factories
{
    /// <summary>
    /// Holds no per-call state, so one instance can serve any number of contexts.
    /// </summary>
    public class LifecycleManagementServiceFactory : ILifecycleManagementServiceFactory
    {
        private readonly ISharePointCrawlerFactory _sharePointCrawlerFactory;
        private readonly ISitesRepository _sitesRepository;
        private readonly ITaskRepository _taskRepository;
        private readonly IReportRepository _reportRepository;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly IObjectIdentityService _objectIdentityService;
        private readonly ITenantRepository _tenantRepository;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ISecurityGroupsRepository _securityGroupsRepository;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IPermissionsServiceFactory _permissionsServiceFactory;
        private readonly IUnifiedGroupManagerFactory _unifiedGroupManagerFactory;

        /// <summary>
        /// Only stores its dependencies. Nothing is resolved or checked for null until Create runs.
        /// </summary>
        public LifecycleManagementServiceFactory(ISharePointCrawlerFactory sharePointCrawlerFactory, ISitesRepository sitesRepository, ITaskRepository taskRepository, IReportRepository reportRepository, ISharePointObjectsRepository sharePointObjectsRepository, IObjectIdentityService objectIdentityService, ITenantRepository tenantRepository, IUnifiedGroupsRepository unifiedGroupsRepository, ISecurityGroupsRepository securityGroupsRepository, IPrincipalRepository principalRepository, IPermissionsServiceFactory permissionsServiceFactory, IUnifiedGroupManagerFactory unifiedGroupManagerFactory)
        {
            _sharePointCrawlerFactory = sharePointCrawlerFactory;
            _sitesRepository = sitesRepository;
            _taskRepository = taskRepository;
            _reportRepository = reportRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _objectIdentityService = objectIdentityService;
            _tenantRepository = tenantRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _securityGroupsRepository = securityGroupsRepository;
            _principalRepository = principalRepository;
            _permissionsServiceFactory = permissionsServiceFactory;
            _unifiedGroupManagerFactory = unifiedGroupManagerFactory;
        }

        /// <summary>
        /// Returns a new service on each call. Nothing from an earlier context is reused.
        /// </summary>
        public ILifecycleManagementService Create(IPointAuthenticationContext authenticationContext, IPointSecurityContext pointSecurityContext)
        {
            // The graph group manager is bound to this authentication context, so each service
            // talks to the graph as that context.
            var graphGroupManager = GraphLoaderFactory.GetGraphLoader<IGraphGroupManager>(authenticationContext, false);
            return new LifecycleManagementService(authenticationContext, 
                pointSecurityContext,
                graphGroupManager, 
                _sharePointCrawlerFactory, 
                _sitesRepository, 
                _taskRepository, 
                _reportRepository, 
                _sharePointObjectsRepository, 
                _objectIdentityService, 
                _tenantRepository, 
                _unifiedGroupsRepository, 
                _securityGroupsRepository,
                _principalRepository,
                _permissionsServiceFactory.Create(authenticationContext, pointSecurityContext),
                _unifiedGroupManagerFactory.Create(authenticationContext, pointSecurityContext)
                );
        }
    }
}

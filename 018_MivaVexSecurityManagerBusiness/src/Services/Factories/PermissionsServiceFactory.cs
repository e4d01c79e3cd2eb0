/*
 * Builds an IPermissionsService for a given authentication and security context. Twelve
 * repositories and services are injected once and reused for every service it creates. Create
 * obtains a graph group manager bound to the authentication context and passes it, together with
 * both contexts and all stored dependencies, into a new PermissionsService.
 * LifecycleManagementServiceFactory calls Create through IPermissionsServiceFactory, so when this
 * implementation is injected there, the permissions service and the lifecycle service share one
 * context.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Models;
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
    /// Holds only the injected dependencies, so concurrent Create calls do not affect each other.
    /// </summary>
    public class PermissionsServiceFactory : IPermissionsServiceFactory
    {
        private readonly IPrincipalRepository _principalRepository;
        private readonly IPrincipalService _principalService;
        private readonly IObjectIdentityService _objectIdentityService;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISiteService _siteService;
        private readonly ISharePointCrawlerFactory _sharePointCrawlerFactory;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly IGovernanceService _governanceService;
        private readonly IUnifiedGroupManagerFactory _unifiedGroupManagerFactory;
        private readonly IPointRolesService _pointRolesService;
        private readonly ITenantRepository _tenantRepository;

        /// <summary>
        /// Only stores its arguments. No dependency is used or checked until Create runs.
        /// </summary>
        public PermissionsServiceFactory(IPrincipalRepository principalRepository, IPrincipalService principalService, IObjectIdentityService objectIdentityService, ISharePointObjectsRepository sharePointObjectsRepository, ISiteService siteService, ISharePointCrawlerFactory sharePointCrawlerFactory, IUnifiedGroupsRepository unifiedGroupsRepository, ISitesRepository sitesRepository, IGovernanceService governanceService, IUnifiedGroupManagerFactory unifiedGroupManagerFactory, IPointRolesService pointRolesService, ITenantRepository tenantRepository)
        {
            _principalRepository = principalRepository;
            _principalService = principalService;
            _objectIdentityService = objectIdentityService;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _siteService = siteService;
            _sharePointCrawlerFactory = sharePointCrawlerFactory;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _sitesRepository = sitesRepository;
            _governanceService = governanceService;
            _unifiedGroupManagerFactory = unifiedGroupManagerFactory;
            _pointRolesService = pointRolesService;
            _tenantRepository = tenantRepository;
        }

        /// <summary>
        /// Returns a new PermissionsService on every call, bound to the given contexts.
        /// </summary>
        public IPermissionsService Create(IPointAuthenticationContext authenticationContext, IPointSecurityContext pointSecurityContext)
        {
            // The graph group manager is created per call for this authentication context, so two
            // contexts never share one.
            var graphGroupManager = GraphLoaderFactory.GetGraphLoader<IGraphGroupManager>(authenticationContext, false);
            return new PermissionsService(authenticationContext, 
                                                pointSecurityContext,
                                                graphGroupManager,
                                                _principalRepository, 
                                                _principalService,
                                                _objectIdentityService, 
                                                _sharePointObjectsRepository,
                                                _siteService, 
                                                _sharePointCrawlerFactory,
                                                _unifiedGroupsRepository, 
                                                _sitesRepository,
                                                _governanceService,
                                                _unifiedGroupManagerFactory,
                                                _pointRolesService,
                                                _tenantRepository);
        }
    }
}

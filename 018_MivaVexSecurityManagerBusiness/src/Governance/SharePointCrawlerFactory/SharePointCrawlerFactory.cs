/*
 * Builds a SharePointCrawler for one tenant, passing along the shared roles service and sites
 * repository.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.SharePoint.Crawling;

namespace MivaVex.SecurityManager.Business.Governance.SharePointCrawlerFactory
{
    public class SharePointCrawlerFactory : ISharePointCrawlerFactory
    {
        private readonly IPointRolesService _pointRolesService;
        private readonly ISitesRepository _sitesRepository;

        public SharePointCrawlerFactory(IPointRolesService pointRolesService, ISitesRepository sitesRepository)
        {
            _pointRolesService = pointRolesService;
            _sitesRepository = sitesRepository;
        }

        /// <summary>
        /// The first constructor argument is true only when the security context reports global
        /// write access for tenantId; recalculateRBS is passed through unchanged.
        /// </summary>
        public SharePointCrawler Create(int tenantId, IPointSecurityContext securityContext, bool recalculateRBS)
        {
            if (securityContext.GetBasePermissions(tenantId).HasGlobalWriteAccess)
            {
                return new SharePointCrawler(true, recalculateRBS, _pointRolesService, _sitesRepository);
            }
            return new SharePointCrawler(false, recalculateRBS, _pointRolesService, _sitesRepository);
        }
    }
}

/*
 * Creates a concrete SharePointCrawler for one tenant ID and security context, passing through a
 * flag named recalculateRBS.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Business.SharePoint.Crawling;

namespace MivaVex.SecurityManager.Business.Governance.SharePointCrawlerFactory
{
    public interface ISharePointCrawlerFactory
    {
        SharePointCrawler Create(int tenantId, IPointSecurityContext securityContext, bool recalculateRBS);
    }
}

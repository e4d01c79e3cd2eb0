/*
 * Exposes a read-only Guid group object id for crawler entries.
 */
using System;

namespace MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces
{
    public interface IConnectedSecurityGroupCrawlerEntry
    {
        Guid GroupObjectID { get; }
    }
}

/*
 * Identifies a private channel by name, owning site ID and unified group GUID.
 */
using System;

#nullable enable
namespace MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces
{
    public interface IPrivateChannelCrawlerEntry
    {
        int SiteId { get; }
        Guid UnifiedGroupGuid { get; }
        string Name { get; }
    }
}

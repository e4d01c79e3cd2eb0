/*
 * Records a site collection as a private channel when its root web uses the TEAMCHANNEL web
 * template. Such a site adds one entry with its database ID, related group ID and root web title
 * to a cache supplied by the caller; other site collections, and ones without a root web, add
 * nothing.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.Permissions;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading
{
    internal class PrivateChannelManager
    {
        private readonly CommitableCache<IPrivateChannelCrawlerEntry> _commitableCache;

        public PrivateChannelManager(CommitableCache<IPrivateChannelCrawlerEntry> commitableCache)
        {
            _commitableCache = commitableCache;
        }

        public void ProcessProcessPrivateChannelSite(ClientSite clientSiteCollection)
        {
            // The template comparison is exact and case-sensitive.
            if (clientSiteCollection.RootWeb == null || clientSiteCollection.RootWeb.WebTemplate != "TEAMCHANNEL")
            {
                return;
            }

            string title = clientSiteCollection.RootWeb.Title;

            var entry = new PrivateChannelCrawlerEntry
            {
                SiteId = clientSiteCollection.ConnectedScDbId,
                UnifiedGroupGuid = clientSiteCollection.RelatedGroupId,
                Name = title
            };
            // This class only adds entries; committing the cache is left to the code that owns it.
            _commitableCache.AddItem(entry);
        }

        private class PrivateChannelCrawlerEntry : IPrivateChannelCrawlerEntry
        {
            public int SiteId { get; set; }
            public Guid UnifiedGroupGuid { get; set; }
            public string Name { get; set; }
        }
    }
}

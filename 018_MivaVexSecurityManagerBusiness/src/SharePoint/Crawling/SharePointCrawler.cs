using System;
using System.Linq;
using System.Threading;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling
{
    /// <summary>
    /// Walks a site collection (its webs, their lists and the lists' items, as deep as CrawlDepth
    /// reaches) or opens one securable object, raising an event for each object it reaches. A
    /// handler stops the walk through the Cancel flags of the event's arguments.
    /// </summary>
    public class SharePointCrawler
    {
        private readonly bool _recalculateRBS;
        private readonly IPointRolesService _pointRolesService;
        private readonly ISitesRepository _sitesRepository;

        public event EventHandler<CrawlingEventArgs> BeforeCrawlingStarts;
        public event EventHandler AfterCrawlingEnds;
        public event EventHandler<SiteCollectionCrawlingEventArgs> SiteCollectionCrawlingStarted;
        public event EventHandler<SiteCollectionCrawlingEventArgs> SiteCollectionCrawlingEnded;
        public event EventHandler<SubsiteCrawlingEventArgs> SubsiteCrawlingStarted;
        public event EventHandler<SubsiteCrawlingEventArgs> SubsiteCrawlingEnded;
        public event EventHandler<ListCrawlingEventArgs> ListCrawlingStarted;
        public event EventHandler<ListCrawlingEventArgs> ListCrawlingEnded;
        public event EventHandler<ListItemCrawlingEventArgs> ListItemCrawlingStarted;
        public event EventHandler<SpObjectCrawlingEventArgs> SpObjectCrawlingStarted;

        /// <summary>
        /// How deep a site collection crawl goes: SiteCollections raises only the site collection's
        /// events, Subsites adds the webs, Lists their lists and ListItems the lists' items. Any
        /// other depth (Principal, OnlyCurrentItem) stays at the site collection.
        /// </summary>
        public CrawlerDepthEnum CrawlDepth { get; set; } = CrawlerDepthEnum.CrawlAll;

        /// <summary>
        /// Asks the crawler to leave the site collection's administrators as they are after the
        /// crawl; this crawler adds none, so there is nothing it would clean up.
        /// </summary>
        public bool AbortAdminCleanup { get; set; }

        public SharePointCrawler() : this(false, false, null, null)
        {
        }

        /// <summary>
        /// With recalculateRBS, the roles of Point are recalculated once a crawl ends, since the
        /// handlers may have changed permissions. The sites repository gives the site type of a
        /// single object's site collection. The crawl reads with the authentication context it is
        /// given, whether or not the user has global write access.
        /// </summary>
        public SharePointCrawler(bool hasGlobalWriteAccess, bool recalculateRBS, IPointRolesService pointRolesService, ISitesRepository sitesRepository)
        {
            _recalculateRBS = recalculateRBS;
            _pointRolesService = pointRolesService;
            _sitesRepository = sitesRepository;
        }

        public void StartCrawlingSiteCollection(IClientSiteInitData siteCollectionData, IPointAuthenticationContext authenticationContext)
        {
            var beforeArgs = new CrawlingEventArgs();
            BeforeCrawlingStarts?.Invoke(this, beforeArgs);
            if (!beforeArgs.CancelCrawling)
            {
                using (var siteCollection = ClientSite.Open(siteCollectionData, authenticationContext))
                {
                    crawlSiteCollection(siteCollection);
                }
            }

            AfterCrawlingEnds?.Invoke(this, EventArgs.Empty);
            recalculateRolesIfNeeded();
        }

        /// <summary>
        /// Opens the one object the identity names (site collection, web, list or list item) and
        /// raises SpObjectCrawlingStarted for it; an object that is not found is raised as null.
        /// </summary>
        public void StartCrawlingSingleObject(ClientObjectIdentity objectIdentity, IPointAuthenticationContext authenticationContext, CrawlerDepthEnum crawlDepth)
        {
            CrawlDepth = crawlDepth;
            var siteInfo = _sitesRepository?.GetConnectedSiteCollectionByDbId(objectIdentity.SiteCollectionId, CancellationToken.None).GetAwaiter().GetResult();
            var siteType = siteInfo?.SiteType ?? default(SiteTypeEnum);

            using (var siteCollection = ClientSite.Open(objectIdentity.TenantId.GetValueOrDefault(), objectIdentity.SiteUrl, authenticationContext, siteType, false, objectIdentity.SiteCollectionId))
            {
                var spObject = findObject(siteCollection, objectIdentity);
                SpObjectCrawlingStarted?.Invoke(this, new SpObjectCrawlingEventArgs(spObject, objectIdentity.DatabaseId));
            }

            recalculateRolesIfNeeded();
        }

        private static ClientSecurableObject findObject(ClientSite siteCollection, ClientObjectIdentity objectIdentity)
        {
            if (objectIdentity.ObjectType == SharePointObjectTypeEnum.SiteCollection)
            {
                return siteCollection.RootWeb;
            }

            var web = string.IsNullOrEmpty(objectIdentity.SubsiteSpId)
                ? siteCollection.RootWeb
                : siteCollection.AllWebs.FirstOrDefault(w => sameId(w.ID, objectIdentity.SubsiteSpId));
            if (web == null || objectIdentity.ObjectType == SharePointObjectTypeEnum.Web)
            {
                return web;
            }

            var list = web.Lists.FirstOrDefault(l => sameId(l.ID, objectIdentity.ListSpId));
            if (list == null || objectIdentity.ObjectType == SharePointObjectTypeEnum.List)
            {
                return list;
            }

            return list.Items.FirstOrDefault(i => sameId(i.ID, objectIdentity.ListItemSpId));
        }

        private static bool sameId(Guid id, string spId) => Guid.TryParse(spId, out var parsed) && parsed == id;

        private void crawlSiteCollection(ClientSite siteCollection)
        {
            var startedArgs = new SiteCollectionCrawlingEventArgs(siteCollection);
            SiteCollectionCrawlingStarted?.Invoke(this, startedArgs);
            if (startedArgs.CancelCrawling || startedArgs.CancelThisSiteCollectionCrawl)
            {
                return;
            }

            if (CrawlDepth >= CrawlerDepthEnum.Subsites && CrawlDepth <= CrawlerDepthEnum.ListItems)
            {
                var webs = siteCollection.AllWebs.ToList();
                for (int i = 0; i < webs.Count; i++)
                {
                    if (!crawlWeb(webs[i]))
                    {
                        return;
                    }
                }
            }

            SiteCollectionCrawlingEnded?.Invoke(this, new SiteCollectionCrawlingEventArgs(siteCollection, 100));
        }

        /// <summary>
        /// False when a handler stopped the site collection's crawl.
        /// </summary>
        private bool crawlWeb(ClientWeb web)
        {
            var webArgs = new SubsiteCrawlingEventArgs(web);
            SubsiteCrawlingStarted?.Invoke(this, webArgs);
            if (stops(webArgs))
            {
                return false;
            }

            if (!webArgs.CancelThisSubsiteCrawl && CrawlDepth >= CrawlerDepthEnum.Lists)
            {
                foreach (var list in web.Lists)
                {
                    var listArgs = new ListCrawlingEventArgs(list);
                    ListCrawlingStarted?.Invoke(this, listArgs);
                    if (stops(listArgs))
                    {
                        return false;
                    }

                    if (!listArgs.CancelThisListCrawl && CrawlDepth >= CrawlerDepthEnum.ListItems)
                    {
                        foreach (var item in list.Items)
                        {
                            var itemArgs = new ListItemCrawlingEventArgs(item);
                            ListItemCrawlingStarted?.Invoke(this, itemArgs);
                            if (stops(itemArgs))
                            {
                                return false;
                            }
                        }
                    }

                    ListCrawlingEnded?.Invoke(this, listArgs);
                    if (stops(listArgs))
                    {
                        return false;
                    }
                }
            }

            SubsiteCrawlingEnded?.Invoke(this, webArgs);
            return !stops(webArgs);
        }

        private static bool stops(IStopSiteCollectionCrawlingEventArgs args) => args.CancelCrawling || args.CancelThisSiteCollectionCrawl;

        private void recalculateRolesIfNeeded()
        {
            if (_recalculateRBS && _pointRolesService != null)
            {
                _pointRolesService.RecalculatePointRoles().GetAwaiter().GetResult();
            }
        }
    }
}

/*
 * Runs one SharePoint crawl of a single site collection and passes each crawl event to a
 * SharePointLoader and then to any extra registered processors. The constructor attaches handlers
 * to the crawler's start and end events for the whole crawl, the site collection, subsites and
 * lists. DoWork then opens statistics, logging and client profile scopes and starts the crawl with
 * an app-only context for the target tenant. The site collection, subsite start and list handlers
 * log loader failures and set cancel flags on the event args. A site collection or subsite start
 * failure is also captured and rethrown from DoWork once the crawl call returns.
 */
using MivaVex.SecurityManager.Base.Entities;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces;
using MivaVex.SecurityManager.Business.SharePoint.Crawling;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Statistics;
using MivaVex.Common.WindowsEventLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Authentication;
using System.Threading;

namespace MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading
{
    /// <summary>
    /// Carries a tenant's numeric ID and GUID together with a cancellation token.
    /// </summary>
    public class LoadingInfoContainer
    {
        public int TenantID { get; set; }
        public Guid TenantGuid { get; set; }
        public CancellationToken Token { get; set; }
    }
    public class LoadWorker
    {
        /// <summary>
        /// Built by the constructor from the repository helper, logger, tenant repository and
        /// system principals service; each crawl event reaches it before the extra processors.
        /// </summary>
        private readonly ISharePointLoader _loader;
        private readonly SharePointCrawler _crawler;
        /// <summary>
        /// Read by every handler, which copies its cancellation state onto the event args.
        /// </summary>
        private CancellationToken _token;
        private readonly IClientSiteInitData _targetSiteCollectionData;
        private readonly CSOMStatistics _csomStatistics;
        private readonly List<ISharePointCrawlProcessor> _crawlProcessors = new List<ISharePointCrawlProcessor>();

        /// <summary>
        /// Each thread has its own copy because of [ThreadStatic]. It is reset at every site
        /// collection start and read back in that handler's finally.
        /// </summary>
        [ThreadStatic] private static bool _errorWhileCrawlingSiteCollection = false;

        /// <summary>
        /// Only the latest captured start failure is kept; an earlier one is then only in the log.
        /// </summary>
        private ExceptionDispatchInfo _siteCollectionException;

        /// <summary>
        /// Processors are called in registration order, after the loader, for each site, subsite
        /// and list start; a failure in one skips the rest for that object.
        /// </summary>
        public void RegisterAdditionalProcessor(ISharePointCrawlProcessor crawlProcessor)
        {
            _crawlProcessors.Add(crawlProcessor);
        }

        public LoadWorker(SharePointCrawler spCrawler, IClientSiteInitData targetSiteCollectionData,
            ICrawlerRepoHelper crawlerRepoHelper, MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces.ILogger logger, ITenantRepository tenantRepository,
            ISystemPrincipalsService systemPrincipalsService, MivaVex.SecurityManager.Base.Enums.CrawlerDepthEnum crawlDepth)
        {
            _crawler = spCrawler;
            // ListCrawlingStarted reads this depth back to decide whether big lists are loaded.
            _crawler.CrawlDepth = crawlDepth;
            _targetSiteCollectionData = targetSiteCollectionData;
            _loader = new SharePointLoader(crawlerRepoHelper, logger, tenantRepository, systemPrincipalsService);
            _csomStatistics = new CSOMStatistics();
            // The lambdas read the live counters when the logger flushes, so they report whatever
            // the counters hold at that time.
            logger.LogMetricValueOnFlush(() => _csomStatistics.TotalRequests, "TotalRequests");
            // Times are divided by 1000.0 for the seconds metrics, e.g. 2500 becomes 2.5.
            logger.LogMetricValueOnFlush(
                () => _csomStatistics.TotalRequestTime / 1000.0, "TotalRequestTimeInSeconds");
            logger.LogMetricValueOnFlush(() => _csomStatistics.RequestsThrottled, "RequestsThrottled");
            logger.LogMetricValueOnFlush(
                () => _csomStatistics.ThrottledWaitTime / 1000.0, "ThrottledWaitTimeInSeconds");

            subscribeToCrawler();
        }

        private void subscribeToCrawler()
        {
            _crawler.SiteCollectionCrawlingStarted += _crawler_SiteCollectionCrawlingStarted;
            _crawler.SiteCollectionCrawlingEnded += _crawler_SiteCollectionCrawlingEnded;
            _crawler.SubsiteCrawlingStarted += _crawler_SubsiteCrawlingStarted;
            _crawler.SubsiteCrawlingEnded += _crawler_SubsiteCrawlingEnded;
            _crawler.ListCrawlingStarted += _crawler_ListCrawlingStarted;
            _crawler.ListCrawlingEnded += _crawler_ListCrawlingEnded;
            _crawler.BeforeCrawlingStarts += _crawler_BeforeCrawlingStarts;
            _crawler.AfterCrawlingEnds += _crawler_AfterCrawlingEnds;
        }

        private void _crawler_ListCrawlingEnded(object sender, ListCrawlingEventArgs e)
        {
            try
            {
                _loader.OnLoadListEnd(e.List);
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, $"Error while finishing load of list \"{e.List.Url}\".", true);
            }
            finally
            {
                // Set even when the loader failed, so a cancellation is passed on after every
                // list.
                e.CancelCrawling = _token.IsCancellationRequested;
            }
        }

        private void _crawler_AfterCrawlingEnds(object sender, EventArgs e)
        {
            // On cancellation OnCrawlingEnded is not called at all.
            if (_token.IsCancellationRequested)
                return;
            
            _loader.OnCrawlingEnded();
        }

        private void _crawler_BeforeCrawlingStarts(object sender, CrawlingEventArgs e)
        {
            // The loader is prepared before the cancel check, so it runs even when cancellation
            // was already requested.
            _loader.BeforeCrawlingStarts();
            e.CancelCrawling = _token.IsCancellationRequested;
        }

        private void _crawler_SiteCollectionCrawlingStarted(object sender, SiteCollectionCrawlingEventArgs e)
        {
            string loadObject = "site collection";
            // Reset first so an error from an earlier site collection on this thread cannot cancel
            // this one.
            _errorWhileCrawlingSiteCollection = false;
            try
            {
                _loader.OnLoadSite(e.SiteCollection);
                foreach (var crawlProcessor in _crawlProcessors)
                {
                    crawlProcessor.ProcessSite(e.SiteCollection);
                }
            }
            catch (Exception ex)
            {
                handleStartSiteCollectionCrawlingException(e.SiteCollection.Url, ex, loadObject);
            }
            finally
            {
                // ORing keeps a cancel already set by the crawler or another subscriber and adds
                // this handler's error, so a failed site load cancels only this site collection;
                // the token alone decides CancelCrawling.
                e.CancelThisSiteCollectionCrawl = e.CancelThisSiteCollectionCrawl || _errorWhileCrawlingSiteCollection;
                e.CancelCrawling = _token.IsCancellationRequested;
            }
        }

        private void handleStartSiteCollectionCrawlingException(string scUrl, Exception ex, string loadObject)
        {
            // Capturing keeps the original stack trace for the rethrow in doWorkCore.
            _siteCollectionException = ExceptionDispatchInfo.Capture(ex);
            // The flag only cancels a site collection when set from the site collection start
            // handler; when set from the subsite handler it is reset at the next site collection
            // start.
            _errorWhileCrawlingSiteCollection = true;
            LogManager.WriteException(ex, $"Error while loading from {loadObject}: {scUrl}.", false);
        }

        private void _crawler_SiteCollectionCrawlingEnded(object sender, SiteCollectionCrawlingEventArgs e)
        {
            string scUrl = e.SiteCollection.Url;
            try
            {
                _loader.OnLoadSiteEnd(e.SiteCollection);
            }
            catch (Exception ex)
            {
                // End failures are logged but not captured, so they never make DoWork throw.
                LogManager.WriteException(ex, $"Error while finishing load of site \"{scUrl}\".", false);
            }
            finally
            {
                e.CancelCrawling = _token.IsCancellationRequested;
            }
        }

        /// <summary>
        /// Without a catch, a failure in OnLoadWebEnd leaves this handler after the finally sets
        /// CancelCrawling.
        /// </summary>
        private void _crawler_SubsiteCrawlingEnded(object sender, SubsiteCrawlingEventArgs e)
        {
            try
            {
                _loader.OnLoadWebEnd(e.Subsite);
            }
            finally
            {
                e.CancelCrawling = _token.IsCancellationRequested;
            }
        }

        private void _crawler_SubsiteCrawlingStarted(object sender, SubsiteCrawlingEventArgs e)
        {
            string subsiteUrl = "";
            string loadObject = "subsite";
            bool errorWhileLoadingSubsite = false;
            try
            {
                try
                {
                    // If AbsoluteUrl throws, the site collection URL is used so the log still
                    // names a location.
                    subsiteUrl = e.Subsite.AbsoluteUrl;
                }
                catch
                {
                    subsiteUrl = e.Subsite.SiteCollection.Url;
                }
                _loader.OnLoadWeb(e.Subsite);
                foreach (var crawlProcessor in _crawlProcessors)
                {
                    crawlProcessor.ProcessWeb(e.Subsite);
                }
            }
            catch (Exception ex)
            {
                errorWhileLoadingSubsite = true;
                handleStartSiteCollectionCrawlingException(subsiteUrl, ex, loadObject);
            }
            finally
            {
                // A subsite failure sets the same flag as a cancellation request and is also
                // captured for DoWork to rethrow.
                e.CancelCrawling = _token.IsCancellationRequested || errorWhileLoadingSubsite;
            }
        }

        private void _crawler_ListCrawlingStarted(object sender, ListCrawlingEventArgs e)
        {
            try
            {
                // Only CrawlAll loads big lists; any other depth passes false.
                var crawlBigList = _crawler.CrawlDepth == MivaVex.SecurityManager.Base.Enums.CrawlerDepthEnum.CrawlAll;
                _loader.OnLoadList(e.List, crawlBigList);
                foreach (var crawlProcessor in _crawlProcessors)
                {
                    crawlProcessor.ProcessList(e.List);
                }
            }
            catch (Exception ex)
            {
                // Set before the list details are read, so the list crawl is skipped even if
                // reading them fails.
                e.CancelThisListCrawl = true;
                string titleOfListWithErrors = "";
                string urlOfListWithErrors = "";
                Guid spId = Guid.Empty;

                // If reading the URL, ID or title throws, the finally still logs with the values
                // read so far and empty defaults, and that new exception then leaves the handler
                // after the outer finally.
                try
                {
                    urlOfListWithErrors = e.List.AbsoluteUrl;
                    spId = e.List.ID;
                    titleOfListWithErrors = e.List.Title;
                }
                finally
                {
                    // List failures are only logged, never captured, so they never make DoWork
                    // throw.
                    if (ex is Permissions.PermissionLoadException)
                    {
                        LogManager.WriteException(ex,
                            $"Errors loading permissions for list {titleOfListWithErrors} (\"{urlOfListWithErrors}\") ({spId})", false);
                    }
                    else
                    {
                        LogManager.WriteException(ex,
                            $"Errors loading data for list {titleOfListWithErrors} (\"{urlOfListWithErrors}\") ({spId})", false);
                    }
                }
            }
            finally
            {
                e.CancelCrawling = _token.IsCancellationRequested;
            }
        }
        /// <summary>
        /// Both scopes are disposed even when doWorkCore throws.
        /// </summary>
        public void DoWork()
        {
            using (new CSOMStatisticsScope(_csomStatistics))
            using (var eventLogSource = LoggingInfoScope.Create())
            {
                doWorkCore();
            }
        }

        private void doWorkCore()
        {
            try
            {
                using (new SharePointClientProfileScope(ClientLoadProfileEnum.LoadProcess))
                {
                    if(_token.IsCancellationRequested) return;

                    startLoad();
                }
            }
            finally
            {
                // Runs whether startLoad finished or threw; if startLoad threw, a captured start
                // failure replaces that exception.
                _siteCollectionException?.Throw();
            }
        }

        protected void startLoad()
        {
            using (new SharePointClientProfileScope(ClientLoadProfileEnum.LoadProcess))
            {
                // The app-only authentication context is created for the tenant that the target
                // data names.
                _crawler.StartCrawlingSiteCollection(_targetSiteCollectionData, PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(_targetSiteCollectionData.TenantId));
            }
        }
    }
}

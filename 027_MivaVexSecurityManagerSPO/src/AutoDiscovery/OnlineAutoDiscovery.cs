/*
 * Discovers SharePoint Online site collections through the tenant admin endpoint and pairs each
 * site with the tenant-wide sharing setting. The constructor works out the admin URL and the
 * tenant host prefix from the given root URL. Every query then builds a client context for that
 * admin URL with the stored authentication context and the shared cancellation token. Site lists
 * come from a paged filter query that drops public sites and, unless told to keep them, personal
 * sites. That query runs at the same time as a query for the tenant's two sharing capabilities,
 * and each site's effective value is the least permissive of its own and the matching tenant
 * value. The synchronous wrappers block on the async versions and turn cancellation into an empty
 * list.
 */
using Microsoft.Online.SharePoint.TenantAdministration;
using Microsoft.Online.SharePoint.TenantManagement;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Extensions;
using MivaVex.SecurityManager.SPO.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ClientContextExtension = MivaVex.ClientContextExtensions;
using MivaVex.SecurityManager.SPO.Configuration;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.SPO.AutoDiscovery
{
    public class OnlineAutoDiscovery
    {
        private readonly IPointAuthenticationContext _pointAuth;
        private readonly string _sharePointRootUrl;
        private readonly string _adminUrl;
        private readonly string _hostName;

        /// <summary>
        /// Public and shared by every query this object runs. Cancelling it stops in-flight
        /// ExecuteQuery calls, and the synchronous discovery wrappers dispose it when cancellation
        /// reaches them.
        /// </summary>
        public CancellationTokenSource CancellationToken;

        /// <summary>
        /// The pattern is not anchored, so it matches an http URL with a -public.sharepoint.com
        /// host anywhere in the string; https URLs do not match.
        /// </summary>
        private const string _publicSiteUrlRegex = @"http:\/\/.+?-public\.sharepoint\.com\/?";

        public OnlineAutoDiscovery(IPointAuthenticationContext pointAuthenticationContext, string sharePointRootUrl, CancellationTokenSource cts = null)
        {
            _sharePointRootUrl = sharePointRootUrl;
            _adminUrl = getAdminUrl(_sharePointRootUrl);
            _hostName = getHostName(_adminUrl);
            _pointAuth = pointAuthenticationContext;

            CancellationToken = cts ?? new CancellationTokenSource();
        }

        public IEnumerable<SiteInfo> DiscoverPersonalSiteCollections()
        {
            try
            {
                // Result blocks until the async work finishes and wraps any failure in
                // AggregateException.
                return DiscoverPersonalSiteCollectionsAsync().Result;
            }
            catch (AggregateException exAggregate)
            {
                // Only the first inner exception is inspected or rethrown. Cancellation disposes
                // the token source and returns an empty list instead of an error.
                var ex = exAggregate.InnerException;
                if (ex is OperationCanceledException)
                {
                    CancellationToken.Dispose();
                    return new List<SiteInfo>();
                }
                else
                {
                    // Capture().Throw() rethrows the inner exception with its original stack
                    // trace. The bare throw after it never runs and only lets the method end
                    // without a return value.
                    ExceptionDispatchInfo.Capture(ex).Throw();
                    throw;
                }
            }
        }

        public async Task<IEnumerable<SiteInfo>> DiscoverPersonalSiteCollectionsAsync()
        {
            List<SiteInfo> siteCollectionList = new List<SiteInfo>();

            // Both queries start before either is awaited, so the site listing and the tenant
            // query run concurrently on separate client contexts.
            var sitesTask = loadSitePropertiesAsync(true, getSitePersonalCollectionFilter);
            var tenantSharingCapabilityTask = GetTenantSharingCapabilities();

            await Task.WhenAll(sitesTask, tenantSharingCapabilityTask);

            var sites = sitesTask.Result;
            // Personal sites are compared with the tenant's ODBSharingCapability, not its
            // SharingCapability.
            var sharingCapability = tenantSharingCapabilityTask.Result.odbSharingCapability;

            foreach (SiteProperties site in sites)
            {
                // LastContentModifiedDate is treated as UTC whatever its Kind and converted to the
                // machine's local time. SharingCapability stores the integer value of the least
                // permissive of the tenant setting and the site's own.
                siteCollectionList.Add(new SiteInfo
                {
                    Title = site.Title,
                    Owner = site.Owner,
                    OwnerEmail = site.OwnerEmail,
                    Url = site.Url,
                    StorageWarningMB = site.StorageWarningLevel,
                    StorageUsageMaxMB = site.StorageMaximumLevel,
                    LastContentModifiedDate = DateTime.SpecifyKind(site.LastContentModifiedDate, DateTimeKind.Utc).ToLocalTime(),
                    SharingCapability = (int)SPOUtils.GetLeastPermissiveSharingCapability(sharingCapability, site.SharingCapability)
                });
            }

            return siteCollectionList;
        }

        /// <summary>
        /// Uses the same blocking and cancellation handling as DiscoverPersonalSiteCollections.
        /// </summary>
        public IEnumerable<SiteInfo> DiscoverPrivateChannelSiteCollections()
        {
            try
            {
                return DiscoverPrivateChannelSiteCollectionsAsync().Result;
            }
            catch (AggregateException exAggregate)
            {
                var ex = exAggregate.InnerException;
                if (ex is OperationCanceledException)
                {
                    CancellationToken.Dispose();
                    return new List<SiteInfo>();
                }
                else
                {
                    ExceptionDispatchInfo.Capture(ex).Throw();
                    throw;
                }
            }
        }

        public async Task<IEnumerable<SiteInfo>> DiscoverPrivateChannelSiteCollectionsAsync()
        {
            List<SiteInfo> siteCollectionList = new List<SiteInfo>();

            // Passing false drops personal sites from every page, and the filter limits the query
            // to the teamchannel#0 template.
            var sitesTask = loadSitePropertiesAsync(false, getPrivateChannelSiteCollectionFilter);
            var tenantSharingCapabilityTask = GetTenantSharingCapabilities();

            await Task.WhenAll(sitesTask, tenantSharingCapabilityTask);

            var sites = sitesTask.Result;
            // Private channel sites are compared with the tenant's general SharingCapability.
            var sharingCapability = tenantSharingCapabilityTask.Result.sharingCapability;

            foreach (SiteProperties site in sites)
            {
                siteCollectionList.Add(new SiteInfo
                {
                    Title = site.Title,
                    Owner = site.Owner,
                    OwnerEmail = site.OwnerEmail,
                    Url = site.Url,
                    StorageWarningMB = site.StorageWarningLevel,
                    StorageUsageMaxMB = site.StorageMaximumLevel,
                    LastContentModifiedDate = DateTime.SpecifyKind(site.LastContentModifiedDate, DateTimeKind.Utc).ToLocalTime(),
                    SharingCapability = (int)SPOUtils.GetLeastPermissiveSharingCapability(sharingCapability, site.SharingCapability)
                });
            }

            return siteCollectionList;
        }

        /// <summary>
        /// Lighter listing of active, unlocked, non-personal sites without detail, keeping only the
        /// URL, the storage thresholds and the effective sharing capability. There is no
        /// synchronous wrapper here, so cancellation reaches the caller as an exception.
        /// </summary>
        public async Task<List<SiteCollectionProperties>> GetSiteCollectionSharingCapabilitesAsync()
        {
            List<SiteCollectionProperties> propertiesInfo = new List<SiteCollectionProperties>();

            var sitePropertiesTask = loadSitePropertiesAsync(false, getLightSiteCollectionFilter);
            var tenantSharingCapabilityTask = GetTenantSharingCapabilities();

            await Task.WhenAll(sitePropertiesTask, tenantSharingCapabilityTask);

            var siteProperties = sitePropertiesTask.Result;
            var sharingCapability = tenantSharingCapabilityTask.Result.sharingCapability;

            foreach (SiteProperties site in siteProperties)
            {
                propertiesInfo.Add(new SiteCollectionProperties()
                {
                    SharingCapability = (int)SPOUtils.GetLeastPermissiveSharingCapability(sharingCapability, site.SharingCapability),
                    Url = site.Url,
                    StorageWarningThresholdMB = site.StorageWarningLevel,
                    StorageMaxThresholdMB = site.StorageMaximumLevel
                });
            }

            return propertiesInfo;
        }

        /// <summary>
        /// Loads only the Tenant's two sharing properties in one round trip and returns them as a
        /// tuple, the general value first and then the ODB one.
        /// </summary>
        public async Task<(SharingCapabilities sharingCapability, SharingCapabilities odbSharingCapability)> GetTenantSharingCapabilities()
        {
            ClientContext clientContext = SPOClientContextFactory.Instance.Create(_adminUrl, _pointAuth);
            Tenant tenant = new Tenant(clientContext);

            clientContext.Load(tenant, t => t.SharingCapability, t => t.ODBSharingCapability);
            await clientContext.ExecuteQueryCustomMivaVexAsync(CancellationToken.Token);

            return (tenant.SharingCapability, tenant.ODBSharingCapability);
        }

        public async Task<Dictionary<string, string>> GetSiteTemplatesAsync()
        {
            try
            {
                using (ClientContext clientContext = SPOClientContextFactory.Instance.Create(_adminUrl, _pointAuth))
                {
                    Tenant tenant = new Tenant(clientContext);

                    SPOTenantWebTemplateCollection templates = tenant.GetSPOTenantAllWebTemplates();
                    clientContext.Load(templates);
                    await clientContext.ExecuteQueryCustomMivaVexAsync(CancellationToken.Token);

                    Dictionary<string, string> results = new Dictionary<string, string>();
                    foreach (SPOTenantWebTemplate template in templates)
                    {
                        // The indexer lets a later template with the same Name overwrite an
                        // earlier one instead of throwing.
                        results[template.Name] = template.Title;
                    }

                    return results;
                }
            }
            catch (Exception ex)
            {
                // Every failure, cancellation included, is logged and turned into an empty
                // dictionary, so a caller cannot tell an error from a tenant with no templates.
                LogManager.WriteException(ex, "Error while fetching site templates");
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Resolves the site through the tenant admin API, loads the site object and returns its
        /// Id.
        /// </summary>
        public async Task<Guid> GetSiteGuid(string siteUrl)
        {
            ClientContext clientContext = SPOClientContextFactory.Instance.Create(_adminUrl, _pointAuth);
            Tenant tenant = new Tenant(clientContext);

            var site = tenant.GetSiteByUrl(siteUrl);
            clientContext.Load(site);
            await clientContext.ExecuteQueryCustomMivaVexAsync(CancellationToken.Token);

            return site.Id;
        }

        //Helpers
        private async Task<IEnumerable<SiteProperties>> loadSitePropertiesAsync(
                bool includePersonalSite, Func<SPOSitePropertiesEnumerableFilter> sitePropertiesFilterFunc)
        {
            List<SiteProperties> loadedSiteCollections = new List<SiteProperties>();

            SPOSitePropertiesEnumerableFilter filter = sitePropertiesFilterFunc();
            SPOSitePropertiesEnumerable siteProperties = null;

            ClientContext clientContext = SPOClientContextFactory.Instance.Create(_adminUrl, _pointAuth);
            Tenant tenant = new Tenant(clientContext);

            // The first pass has no page yet, so it runs with StartIndex null. Each later pass
            // passes in the previous page's NextStartIndexFromSharePoint, and the loop stops when
            // SharePoint returns no next index. Example: pages whose next indexes are X and then
            // null take two round trips.
            while (siteProperties == null || siteProperties.NextStartIndexFromSharePoint != null)
            {
                filter.StartIndex = siteProperties?.NextStartIndexFromSharePoint;
                siteProperties = tenant.GetSitePropertiesFromSharePointByFilters(filter);

                clientContext.Load(siteProperties);
                await clientContext.ExecuteQueryCustomMivaVexAsync(CancellationToken.Token);

                foreach (SiteProperties site in siteProperties)
                {
                    // Personal sites are recognised by the tenant's -my host, and public sites are
                    // skipped in every case.
                    if (!includePersonalSite && isPersonalSite(site.Url))
                        continue;

                    if (isPublicSite(site.Url))
                        continue;

                    loadedSiteCollections.Add(site);
                }
            }

            return loadedSiteCollections;
        }

        /// <summary>
        /// Active, unlocked, non-personal sites, without detail properties.
        /// </summary>
        private SPOSitePropertiesEnumerableFilter getLightSiteCollectionFilter()
        {
            return new SPOSitePropertiesEnumerableFilter()
            {
                IncludePersonalSite = PersonalSiteFilter.Exclude,
                StartIndex = null,
                IncludeDetail = false,
                Filter = "Status -eq 'Active' -and LockState -eq 'Unlock'"
            };
        }

        /// <summary>
        /// Includes personal sites, limits them to the SPSPERS template and turns IncludeDetail on.
        /// </summary>
        private SPOSitePropertiesEnumerableFilter getSitePersonalCollectionFilter()
        {
            return new SPOSitePropertiesEnumerableFilter()
            {
                IncludePersonalSite = PersonalSiteFilter.Include,
                StartIndex = null,
                IncludeDetail = true,
                Filter = "Status -eq 'Active' -and LockState -eq 'Unlock'",
                Template = "SPSPERS"
            };
        }

        /// <summary>
        /// Non-personal sites of the teamchannel#0 template; only Status is filtered, so locked
        /// sites are kept.
        /// </summary>
        private SPOSitePropertiesEnumerableFilter getPrivateChannelSiteCollectionFilter()
        {
            return new SPOSitePropertiesEnumerableFilter()
            {
                IncludePersonalSite = PersonalSiteFilter.Exclude,
                StartIndex = null,
                IncludeDetail = true,
                Filter = "Status -eq 'Active'",
                Template = "teamchannel#0"
            };
        }

        private string getSiteRelativeUrl(string siteUrl)
        {
            return siteUrl.Replace(_sharePointRootUrl, "/");
        }

        private bool isPublicSite(string url)
        {
            return Regex.IsMatch(url, _publicSiteUrlRegex);
        }

        /// <summary>
        /// Expects an admin host, matched case-insensitively: tenant-admin.sharepoint.com yields
        /// tenant.
        /// </summary>
        private string getHostName(string url)
        {
            Uri uri = new Uri(url);
            return uri.Host.Substring(0, uri.Host.IndexOf("-admin.sharepoint.com", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Case-sensitive substring test, so the host can match anywhere in the URL.
        /// </summary>
        private bool isPersonalSite(string url)
        {
            return url.Contains($"{_hostName}-my.sharepoint.com");
        }
        private string getAdminUrl(string url)
        {
            Uri uri = new Uri(url);

            if (uri.Host.IndexOf("-admin.sharepoint.com", StringComparison.OrdinalIgnoreCase) != -1)
            {
                return url;
            }
            else
            {
                string hostNamePart = uri.Host.Substring(0, uri.Host.IndexOf(".sharepoint.com", StringComparison.OrdinalIgnoreCase));
                return $"https://{hostNamePart}-admin.sharepoint.com";
            }

        }
    }

    /// <summary>
    /// Slim per-site result of GetSiteCollectionSharingCapabilitesAsync; SharingCapability holds
    /// the integer value of the effective SharingCapabilities.
    /// </summary>
    public class SiteCollectionProperties
    {
        public string Url { get; set; }
        public int SharingCapability { get; set; }
        public long StorageWarningThresholdMB { get; set; }
        public long StorageMaxThresholdMB { get; set; }
    }
}

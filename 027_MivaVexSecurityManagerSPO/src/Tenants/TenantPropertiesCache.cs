using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Client.DocumentManagement;
using Microsoft.SharePoint.Client.Search.Query;
using Microsoft.SharePoint.Client.Sharing;
using Microsoft.SharePoint.Client.Taxonomy;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Caching;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using System;
using System.Linq;
using System.Runtime.Caching;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.Tenants
{
    /// <summary>
    /// Tenant properties caching class
    /// </summary>
    public class TenantPropertiesCache : ITenantPropertiesCache
    {
        /// <summary>
        /// Shared process-wide cache, so every instance and every authentication context sees the
        /// same root URL entry.
        /// </summary>
        private static readonly MemoryCache _cache = MemoryCacheFactory.Instance();
        #region Cache entry keys
        private const string SharePointRootUrlKey = "SharePointRootUrl";
        #endregion Cache entry keys

        /// <summary>
        /// Returns the cached root URL for 24 hours after the first load, regardless of which
        /// context is passed later.
        /// </summary>
        public async Task<string> GetSharePointRootUrl(IPointAuthenticationContext pointAuthenticationContext)
        {
            try
            {
                // Contains and Set are separate calls, so concurrent first callers may each query
                // Graph and overwrite the entry.
                if (!_cache.Contains(SharePointRootUrlKey))
                {
                    var sharePointRootUrl = await GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(pointAuthenticationContext).GetSharePointRootUrlAsync();
                    _cache.Set(SharePointRootUrlKey, sharePointRootUrl, DateTimeOffset.Now.AddHours(24));
                    return sharePointRootUrl;
                }
                
                // An entry expiring between Contains and Get gives null here.
                return _cache.Get(SharePointRootUrlKey) as string;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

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
        /// Shared process-wide cache, so every instance sees the root URL entry of each tenant.
        /// </summary>
        private static readonly MemoryCache _cache = MemoryCacheFactory.Instance();
        #region Cache entry keys
        private const string SharePointRootUrlKey = "SharePointRootUrl";
        #endregion Cache entry keys

        /// <summary>
        /// Returns the root URL of the context's tenant, cached for 24 hours after its first load.
        /// </summary>
        public async Task<string> GetSharePointRootUrl(IPointAuthenticationContext pointAuthenticationContext)
        {
            try
            {
                // Contains and Set are separate calls, so concurrent first callers may each query
                // Graph and overwrite the entry.
                string key = SharePointRootUrlKey + pointAuthenticationContext.TenantGuid;
                if (!_cache.Contains(key))
                {
                    var sharePointRootUrl = await GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(pointAuthenticationContext).GetSharePointRootUrlAsync();
                    _cache.Set(key, sharePointRootUrl, DateTimeOffset.Now.AddHours(24));
                    return sharePointRootUrl;
                }
                
                // An entry expiring between Contains and Get gives null here.
                return _cache.Get(key) as string;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

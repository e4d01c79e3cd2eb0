/*
 * Reads the tenant's total storage quota from the SharePoint admin site. GetTotalTenantStorageMB
 * first gets the root URL from the tenant graph loader and turns it into the admin URL. It then
 * builds a client context for that URL, loads only the StorageQuota of the Tenant object, and runs
 * the query with the stored cancellation token.
 */
using Microsoft.Online.SharePoint.TenantAdministration;
using Microsoft.SharePoint.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.Tenants
{
    #region TenantPropertiesLoader

    /// <summary>
    /// Handles loading of tenant properties.
    /// </summary>
    public class TenantPropertiesLoader
    {

        private readonly IPointAuthenticationContext _pointAuthenticationContext;
        /// <summary>
        /// Token source for the query. When none is passed, a new one is made that nothing in this
        /// class cancels.
        /// </summary>
        private readonly CancellationTokenSource _cancellationToken;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pointAuthenticationContext"></param>
        public TenantPropertiesLoader(IPointAuthenticationContext pointAuthenticationContext, CancellationTokenSource cancellationToken = null)
        {
            _pointAuthenticationContext = pointAuthenticationContext;
            _cancellationToken = cancellationToken ?? new CancellationTokenSource();
        }

        /// <summary>
        /// Looks up the root URL on every call rather than going through TenantPropertiesCache, so
        /// each call makes two service round trips.
        /// </summary>
        public async Task<Int64> GetTotalTenantStorageMB()
        {
            var sharePointRootPath = await GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(_pointAuthenticationContext).GetSharePointRootUrlAsync();

            var adminContext = SPOClientContextFactory.Instance.Create(
                UrlUtilities.GetAdminUrl(sharePointRootPath),
                _pointAuthenticationContext);
            var tenant = new Tenant(adminContext);
            adminContext.Load(tenant, x => x.StorageQuota);

            await adminContext.ExecuteQueryCustomMivaVexAsync(_cancellationToken.Token);
            return (Int64)tenant.StorageQuota;
        }
    }
    #endregion
}

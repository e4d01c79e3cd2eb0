/*
 * Supplies a tenant's credentials: access tokens for several APIs or any named resource, a shared
 * token cache, ready client contexts for a URL, and the cloud environment. ClientSiteAsync passes
 * it to its context factory.
 */
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.SharePoint.Client;
using System;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    public interface IPointAuthenticationContext
    {
        Guid TenantGuid { get; }

        AzureCloudEnvironment AzureEnvironment { get; }

        IPointAccessToken GetGraphApiAccessToken();
        IPointAccessToken GetManagementActivityApiAccessToken();
        IPointAccessToken GetOutlookApiAccessToken();
        
        TokenCache TokenCache { get; }

        ClientContext GetClientContext(string url);

        IPointAccessToken GetBearerAccessToken(string resource);

        /// <summary>
        /// Cancels the long loads made with this context.
        /// </summary>
        System.Threading.CancellationTokenSource CancellationTokenSource { get; set; }
    }
}

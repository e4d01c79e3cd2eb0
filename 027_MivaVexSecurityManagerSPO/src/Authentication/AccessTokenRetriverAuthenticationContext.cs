/*
 * Adapts an IAccessTokenRetriever to IPointAuthenticationContext. Only Graph and Outlook tokens
 * are supported, and both are fetched through the retriever. Management Activity tokens, generic
 * bearer tokens and SharePoint client contexts throw NotSupportedException. There is no ADAL
 * cache, so TokenCache returns null.
 */
using System;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO.AzureApplication;
using MivaVex.SecurityManager.SPO.Graph;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    class AccessTokenRetriverAuthenticationContext : IPointAuthenticationContext
    {
        private readonly IAccessTokenRetriever accessTokenRetriever;

        public Guid TenantGuid { get; set; }

        public System.Threading.CancellationTokenSource CancellationTokenSource { get; set; } = new System.Threading.CancellationTokenSource();

        public AzureCloudEnvironment AzureEnvironment { get; }

        public AccessTokenRetriverAuthenticationContext(Guid tenantGuid, IAccessTokenRetriever accessTokenRetriever, AzureCloudEnvironment azureCloudEnvironment)
        {
            TenantGuid = tenantGuid;
            AzureEnvironment = azureCloudEnvironment;
            this.accessTokenRetriever = accessTokenRetriever;
        }

        public IPointAccessToken GetGraphApiAccessToken()
        {
            // The retriever is called with no resource argument for Graph. Only the token string
            // is copied, so AccessTokenType and ExpiresOn keep their default values.
            var accessToken = accessTokenRetriever.GetAccessTokenResult();
            IPointAccessToken authenticationResult = new PointAccessToken
            {
                AccessToken = accessToken.AccessToken,
            };
            return authenticationResult;
        }

        public IPointAccessToken GetManagementActivityApiAccessToken()
        {
            throw new NotSupportedException();
        }

        public IPointAccessToken GetOutlookApiAccessToken()
        {
            // This literal equals MicrosoftApiResources.OutlookApiResourceId, trailing slash
            // included.
            var accessToken = accessTokenRetriever.GetAccessTokenResult("https://outlook.office.com/");
            IPointAccessToken authenticationResult = new PointAccessToken
            {
                AccessToken = accessToken.AccessToken,
            };
            return authenticationResult;
        }

        public ClientContext GetClientContext(string url)
        {
            throw new NotSupportedException();
        }

        public IPointAccessToken GetBearerAccessToken(string resource)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Callers that expect an ADAL cache get null from this context.
        /// </summary>
        public TokenCache TokenCache { get { return null; } }
    }
}

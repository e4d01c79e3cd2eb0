/*
 * Gets tokens for a user, with a separate token cache for each user id token. Tokens are requested
 * from the tenant's login authority, using the tenant certificate and
 * Common.SPPointTenantApp.ApplicationId as a client assertion. Graph and arbitrary bearer
 * resources are supported, while Outlook and Management Activity throw. SharePoint contexts get a
 * fresh bearer header just before each request they send.
 */
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.SharePoint.Client;
using System;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    class DelegatedUserAuthenticationContext : IPointAuthenticationContext
    {
        public Guid TenantGuid { get; set; }

        public System.Threading.CancellationTokenSource CancellationTokenSource { get; set; } = new System.Threading.CancellationTokenSource();

        public string UserName { get; }

        public string UserIdToken { get; }

        public TokenCache TokenCache
        {
            get
            {
                // Seperate cache for each user
                return Cache.TokenCacheManager.GetTokenCache(UserIdToken);
            }
        }

        public AzureCloudEnvironment AzureEnvironment { get; }

        public DelegatedUserAuthenticationContext(Guid tenantGuid, string userName, string userIdToken, AzureCloudEnvironment azureEnvironment)
        {
            TenantGuid = tenantGuid;
            UserName = userName;
            UserIdToken = userIdToken;
            AzureEnvironment = azureEnvironment;
        }

        public IPointAccessToken GetGraphApiAccessToken()
        {
            // Blocks on the async helper; a failure comes back as an AggregateException.
            var authenticationResult = getAccesTokenForResource(MicrosoftApiResources.GetGraphApiEndPoint(AzureEnvironment)).Result;
            IPointAccessToken authResult = new PointAccessToken
            {
                AccessToken = authenticationResult.AccessToken,
                AccessTokenType = authenticationResult.AccessTokenType,
                ExpiresOn = authenticationResult.ExpiresOn
            };
            return authResult;
        }

        public IPointAccessToken GetManagementActivityApiAccessToken()
        {
            throw new NotSupportedException("Management Activity API cannot be used with delegated user authentication context.");
        }

        public IPointAccessToken GetOutlookApiAccessToken()
        {
            throw new NotSupportedException("Outlook API cannot be used with delegated user authentication context.");
        }

        public ClientContext GetClientContext(string url)
        {
            var spSiteUri = new Uri(url);
            ClientContext context = new ClientContext(url);
            // This handler runs for every request the context sends, so a token is acquired each
            // time rather than once when the context is created.
            context.ExecutingWebRequest += delegate (object sender, WebRequestEventArgs args)
            {
                var authenticationResult = getAccesTokenForResource($"{spSiteUri.Scheme}://{spSiteUri.Host}/").Result;
                args.WebRequestExecutor.RequestHeaders["Authorization"] = "Bearer " + authenticationResult.AccessToken;
            };
            return context;
        }

        public IPointAccessToken GetBearerAccessToken(string resource)
        {
            // If uri is given try to break in to root uri
            if (Uri.TryCreate(resource, UriKind.Absolute, out Uri resourceUri))
            {
                resource = $"{resourceUri.Scheme}://{resourceUri.Host}/";
            }


            var authenticationResult = getAccesTokenForResource(resource).Result;
            IPointAccessToken authResult = new PointAccessToken
            {
                AccessToken = authenticationResult.AccessToken,
                AccessTokenType = authenticationResult.AccessTokenType,
                ExpiresOn = authenticationResult.ExpiresOn
            };
            return authResult;
        }


        private async Task<AuthenticationResult> getAccesTokenForResource(string resource)
        {
            // The cache comes from the TokenCache property, so it is tied to UserIdToken and
            // shared by all instances built with the same token.
            var authenticationContext = new AuthenticationContext($"{MicrosoftApiResources.GetAzureADLoginEndPoint(AzureEnvironment)}/{TenantGuid}", TokenCache);

            var applicationCertificate = AzureApplication.AzureApplicationCertificateCache.Instance.GetCertificateForTenant(TenantGuid);
            var clientAssertionCertificate = new ClientAssertionCertificate(Common.SPPointTenantApp.ApplicationId, applicationCertificate);
            AuthenticationResult authenticationResult = await authenticationContext.AcquireTokenAsync(resource, clientAssertionCertificate);
            return authenticationResult;
        }
    }
}

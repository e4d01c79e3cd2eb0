/*
 * Authenticates as the tenant's application, using the certificate held by
 * AzureApplicationCertificateCache together with an application id. Tokens for Graph, Management
 * Activity, Outlook or any other resource go through a single helper that makes an ADAL
 * client-assertion request against the tenant's login authority. SharePoint contexts are built by
 * the PnP AuthenticationManager, after the cloud environment enum is mapped to PnP's own enum. All
 * tokens share one named token cache.
 */
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.SharePoint.Client;
using OfficeDevPnP.Core;
using System;
using MivaVex.SecurityManager.SPO.AzureApplication;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    class AppOnlyAuthenticationContext : IPointAuthenticationContext
    {
        public Guid TenantGuid { get; set; }

        public System.Threading.CancellationTokenSource CancellationTokenSource { get; set; } = new System.Threading.CancellationTokenSource();

        public AzureCloudEnvironment AzureEnvironment { get; set; }

        protected string ApplicationId { get; }

        /// <summary>
        /// This constructor looks up the application id for the tenant in the certificate cache,
        /// then delegates to the three-argument constructor.
        /// </summary>
        public AppOnlyAuthenticationContext(Guid tenantGuid, AzureCloudEnvironment azureEnvironment) : this(tenantGuid, azureEnvironment, AzureApplicationCertificateCache.Instance.GetAppServiceId(tenantGuid))
        {
        }

        public AppOnlyAuthenticationContext(Guid tenantGuid, AzureCloudEnvironment azureEnvironment, string applicationId)
        {
            TenantGuid = tenantGuid;
            AzureEnvironment = azureEnvironment;
            ApplicationId = applicationId;
        }

        public IPointAccessToken GetGraphApiAccessToken()
        {
            return getAccesTokenForResource(MicrosoftApiResources.GetGraphApiEndPoint(AzureEnvironment));
        }

        public IPointAccessToken GetManagementActivityApiAccessToken()
        {
            return getAccesTokenForResource(MicrosoftApiResources.ManagementActivityApiResourceId);
        }

        public IPointAccessToken GetOutlookApiAccessToken()
        {
            return getAccesTokenForResource(MicrosoftApiResources.OutlookApiResourceId);
        }

        public TokenCache TokenCache
        {
            get
            {
                // The key is a constant, so every instance, whatever its tenant, uses the same
                // cache entry.
                return Cache.TokenCacheManager.GetTokenCache($"MivaVexPoint-ServiceApp-Token");
            }
        }

        public ClientContext GetClientContext(string url)
        {
            OfficeDevPnP.Core.AzureEnvironment environment;
            // Maps each cloud value to its PnP counterpart one to one; any other value throws
            // before any sign-in is attempted.
            switch (AzureEnvironment)
            {
                case AzureCloudEnvironment.Production:
                    environment = OfficeDevPnP.Core.AzureEnvironment.Production;
                    break;
                case AzureCloudEnvironment.PPE:
                    environment = OfficeDevPnP.Core.AzureEnvironment.PPE;
                    break;
                case AzureCloudEnvironment.China:
                    environment = OfficeDevPnP.Core.AzureEnvironment.China;
                    break;
                case AzureCloudEnvironment.Germany:
                    environment = OfficeDevPnP.Core.AzureEnvironment.Germany;
                    break;
                case AzureCloudEnvironment.USGovernment:
                    environment = OfficeDevPnP.Core.AzureEnvironment.USGovernment;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            AuthenticationManager mivavexSpoAuth = new AuthenticationManager();
            // Uses ApplicationId, so SharePoint sign-in uses the same application as the tokens.
            return mivavexSpoAuth.GetAzureADAppOnlyAuthenticatedContext(url,
                        ApplicationId,
                        TenantGuid.ToString(),
                        AzureApplicationCertificateCache.Instance.GetCertificateForTenant(TenantGuid),
                        environment);
        }

        public IPointAccessToken GetBearerAccessToken(string resource)
        {
            return getAccesTokenForResource(resource);
        }


        private IPointAccessToken getAccesTokenForResource(string resource)
        {
            AuthenticationContext authenticationContext = new AuthenticationContext($"{MicrosoftApiResources.GetAzureADLoginEndPoint(AzureEnvironment)}/{TenantGuid}", TokenCache);

            var applicationCertificate = AzureApplicationCertificateCache.Instance.GetCertificateForTenant(TenantGuid);
            ClientAssertionCertificate clientAssertionCertificate = new ClientAssertionCertificate(ApplicationId, applicationCertificate);
            // Blocks on the async call; if the call fails, the exception reaches the caller
            // wrapped in an AggregateException.
            var authenticationResult = authenticationContext.AcquireTokenAsync(resource, clientAssertionCertificate).Result;
            // Unlike the retriever-based context, this one fills in the token type and expiry as
            // well.
            IPointAccessToken authResult = new PointAccessToken
            {
                AccessToken = authenticationResult.AccessToken,
                AccessTokenType = authenticationResult.AccessTokenType,
                ExpiresOn = authenticationResult.ExpiresOn
            };
            return authResult;
        }
    }
}

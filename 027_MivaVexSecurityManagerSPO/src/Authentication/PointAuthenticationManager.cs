/*
 * Builds authentication contexts for a tenant through one lazily created shared manager, with
 * every context aimed at the production cloud environment. Each factory method returns a new
 * context, acting as the app itself, as the app with a client id looked up per tenant, as a
 * signed-in user with an id token, or through a caller-supplied token retriever.
 */
using System;
using MivaVex.SecurityManager.SPO.Graph;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    public class PointAuthenticationManager
    {

        /// <summary>
        /// Created on first read of Instance and then reused.
        /// </summary>
        private static PointAuthenticationManager _instance;


        public static string UserAgent { get; set; }

        public static PointAuthenticationManager Instance
        {
            get { return _instance ?? (_instance = new PointAuthenticationManager()); }
        }

        public IPointAuthenticationContext CreateBackEndAppOnlyAuthenticationContext(Guid tenantGuid)
        {
            return new AppOnlyAuthenticationContext(tenantGuid, AzureCloudEnvironment.Production);
        }

        public IPointAuthenticationContext CreateClientAppOnlyAuthenticationContext(Guid tenantGuid)
        {
            // Unlike the back-end variant, this adds the tenant's client id taken from the
            // certificate cache singleton.
            return new AppOnlyAuthenticationContext(tenantGuid, AzureCloudEnvironment.Production,
                AzureApplication.AzureApplicationCertificateCache.Instance.GetAppClientId(tenantGuid));
        }

        public IPointAuthenticationContext CreateLoggedInUserDelegatedAuthenticationContext(Guid tenantGuid, string userName, string userIdToken)
        {
            return new DelegatedUserAuthenticationContext(tenantGuid, userName, userIdToken, AzureCloudEnvironment.Production);
        }

        public IPointAuthenticationContext CreateAuthenticationContextWithCustomAccessTokenRetriever(Guid tenantGuid, IAccessTokenRetriever accessTokenRetriever)
        {
            return new AccessTokenRetriverAuthenticationContext(tenantGuid, accessTokenRetriever, AzureCloudEnvironment.Production);
        }
    }
}

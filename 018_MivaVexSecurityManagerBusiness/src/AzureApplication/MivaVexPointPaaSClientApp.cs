/*
 * Concrete client app for the PaaS setup. The display-name suffix and the certificate come from
 * the key vault manager, and registered app info goes to the shared certificate cache together
 * with the bootstrap app id given at construction.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.SPO.AzureApplication;

namespace MivaVex.SecurityManager.Business.AzureApplication
{
    public class MivaVexPointPaaSClientApp : MivaVexPointClientApp
    {
        private readonly IAzureKeyVaultManager _azureKeyVaultManager;
        private readonly string _bootstrapAppId;

        private const string CertificateSubject = "CN=portal.vendor.example";

        public MivaVexPointPaaSClientApp(string[] redirectUris, string applicationIdUriHostName, IAzureKeyVaultManager azureKeyVaultManager, string bootstrapAppId)
            : base(redirectUris, applicationIdUriHostName)
        {
            _azureKeyVaultManager = azureKeyVaultManager;
            _bootstrapAppId = bootstrapAppId;
        }

        public override string GetAppNameForCurrentEnvironment()
        {
            // A null or empty secret gives plain AppName; a suffix S gives "AppName - S".
            var appNameSuffix = _azureKeyVaultManager.GetSecretValue(AppConstants.AppInfoSuffixKeyName);
            if (string.IsNullOrEmpty(appNameSuffix))
                return AppName;

            return AppName + " - " + appNameSuffix;
        }
        
        protected override X509Certificate2 ensureCertificate(Guid tenantId)
        {
            // The certificate is looked up by the fixed Point service key name and subject only.
            return _azureKeyVaultManager.EnsureCertificateValue(AppConstants.PointServiceCertificateKeyName, CertificateSubject);
        }

        protected override void saveClientAppInfo(Guid tenantGuid, string appId, string certificateThumbPrint)
        {
            // The cache receives the tenant, the new app id and the bootstrap app id; the
            // thumbprint argument is not passed on.
            AzureApplicationCertificateCache.Instance.SaveClientAppInfo(tenantGuid, appId, _bootstrapAppId);
        }
    }
}

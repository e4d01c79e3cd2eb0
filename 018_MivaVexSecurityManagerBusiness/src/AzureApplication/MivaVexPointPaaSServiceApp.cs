/*
 * Concrete service app for the PaaS setup, mirroring the PaaS client app. The name suffix and
 * certificate come from the key vault manager, and the service app id is written to the shared
 * certificate cache with the bootstrap app id.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.SPO.AzureApplication;

namespace MivaVex.SecurityManager.Business.AzureApplication
{
    public class MivaVexPointPaaSServiceApp : MivaVexPointServiceApp
    {
        private readonly IAzureKeyVaultManager _azureKeyVaultManager;
        private readonly string _bootstrapAppId;
        private const string CertificateSubject = "CN=portal.vendor.example";

        public MivaVexPointPaaSServiceApp(IAzureKeyVaultManager azureKeyVaultManager, string bootstrapAppId)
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
            // Uses the same key name and subject as the PaaS client app, so both registrations
            // carry the same certificate.
            return _azureKeyVaultManager.EnsureCertificateValue(AppConstants.PointServiceCertificateKeyName, CertificateSubject);
        }

        protected override void saveServiceAppInfo(Guid tenantGuid, string appId)
        {
            // Stored through SaveServiceAppInfo, keeping it separate from the client entry for the
            // same tenant.
            AzureApplicationCertificateCache.Instance.SaveServiceAppInfo(tenantGuid, appId, _bootstrapAppId);
        }
    }
}

/*
 * Keeps each tenant's Azure application ids and a service certificate, backed by a key vault. The
 * storage manager reads and writes the ids as key vault secrets named per tenant. It caches the
 * single service certificate in a static field shared by all its instances. The certificate cache
 * is a process-wide singleton that holds each tenant's ids in a dictionary and fills an entry from
 * the key vault on first use. On a save it updates the cached entry under its lock and then writes
 * the new ids to the key vault. The static KeyVaultManager must be set before any lookup or save,
 * because every storage manager is built from it.
 */
using MivaVex.SecurityManager.Base.SaaSComponents;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
namespace MivaVex.SecurityManager.SPO.AzureApplication
{
    /// <summary>
    /// The app ids of one tenant; BootstrapAppId is written by both the client save and the service
    /// save.
    /// </summary>
    internal class AzureAppCertificateInfo
    {
        public Guid TenantGuid { get; set; }
        public string ServiceAppId { get; set; }
        public string ClientAppId { get; set; }
        public string BootstrapAppId { get; set; }
    }

    public class AzureApplicationPermanentStorageManager
    {
        private readonly IAzureKeyVaultManager _azureKeyVaultManager;
        private static readonly object _lockObject = new object();

        /// <summary>
        /// Static and volatile, so once loaded, one certificate serves every tenant and every
        /// instance, and a reader outside the lock sees a fully assigned reference.
        /// </summary>
        private static volatile X509Certificate2 _cert;

        public AzureApplicationPermanentStorageManager(IAzureKeyVaultManager azureKeyVaultManager)
        {
            _azureKeyVaultManager = azureKeyVaultManager;
        }

        /// <summary>
        /// Writes two secrets. The bootstrap id secret is shared with
        /// SaveAppInfoServiceAppForTenant, so whichever of the two saves runs later decides its
        /// value.
        /// </summary>
        internal void SaveAppInfoClientAppForTenant(Guid tenantGuid, string clientAppId, string bootstrapAppId)
        {
            _azureKeyVaultManager.SetSecretValue(getSecretNameForTenant(Base.AppConstants.AppInfoClientAppIdKeyName, tenantGuid), clientAppId);
            _azureKeyVaultManager.SetSecretValue(getSecretNameForTenant(Base.AppConstants.AppInfoBootstrapAppIdKeyName, tenantGuid), bootstrapAppId);
        }

        internal void SaveAppInfoServiceAppForTenant(Guid tenantGuid, string serviceAppId, string bootstrapAppId)
        {
            _azureKeyVaultManager.SetSecretValue(getSecretNameForTenant(Base.AppConstants.AppInfoServiceAppIdKeyName, tenantGuid), serviceAppId);
            _azureKeyVaultManager.SetSecretValue(getSecretNameForTenant(Base.AppConstants.AppInfoBootstrapAppIdKeyName, tenantGuid), bootstrapAppId);
        }

        internal AzureAppCertificateInfo GetAppInfoForTenant(Guid tenantGuid)
        {
            string clientAppId = _azureKeyVaultManager.GetSecretValue(getSecretNameForTenant(Base.AppConstants.AppInfoClientAppIdKeyName, tenantGuid));

            // A tenant counts as configured only when its client app id secret is non-empty.
            // Otherwise null is returned and the other two secrets are not read.
            if (clientAppId.IsNullOrEmpty())
            {
                return null;
            }

            return new AzureAppCertificateInfo
            {
                TenantGuid = tenantGuid,
                ClientAppId = clientAppId,
                ServiceAppId = _azureKeyVaultManager.GetSecretValue(getSecretNameForTenant(Base.AppConstants.AppInfoServiceAppIdKeyName, tenantGuid)),
                BootstrapAppId = _azureKeyVaultManager.GetSecretValue(getSecretNameForTenant(Base.AppConstants.AppInfoBootstrapAppIdKeyName, tenantGuid))
            };
        }

        /// <summary>
        /// Double-checked load: the first check skips the lock once the certificate is cached, and
        /// the second stops two threads that both missed it from reading the key vault twice. A
        /// null from the vault stays null, so the next call tries again.
        /// </summary>
        public X509Certificate2 GetCertificateFromStorage()
        {
            if (_cert != null)
            {
                return _cert;
            }

            lock (_lockObject)
            {
                if (_cert != null)
                {
                    return _cert;
                }

                _cert = _azureKeyVaultManager.GetCertificateValue(Base.AppConstants.PointServiceCertificateKeyName);
            }

            return _cert;
        }

        /// <summary>
        /// Example: name N and a tenant Guid give N, a hyphen, then the Guid in its hyphenated
        /// 36-character form in upper case, which makes one secret per tenant and id kind.
        /// </summary>
        private string getSecretNameForTenant(string secretName, Guid tenantGuid)
        {
            return secretName + "-" + tenantGuid.ToString().ToUpper();
        }
    }

    public sealed class AzureApplicationCertificateCache
    {
        private static readonly object _lockObject = new object();
        /// <summary>
        /// Volatile so that the unlocked null check in Instance sees a fully built singleton.
        /// </summary>
        private static volatile AzureApplicationCertificateCache _cacheInstance;

        /// <summary>
        /// Maps Guid to app info. An entry may be null for a tenant whose key vault holds no client
        /// app id, and that null is kept so the vault is not queried again for it.
        /// </summary>
        private readonly Dictionary<Guid, AzureAppCertificateInfo> _azureAppCertificateInfos = new Dictionary<Guid, AzureAppCertificateInfo>();

        private AzureApplicationCertificateCache()
        {

        }

        /// <summary>
        /// Must be assigned before any lookup or save, since each storage manager is created from
        /// its current value.
        /// </summary>
        public static IAzureKeyVaultManager KeyVaultManager { get; set; }

        public static AzureApplicationCertificateCache Instance
        {
            get
            {
                if (_cacheInstance != null)
                {
                    return _cacheInstance;
                }

                lock (_lockObject)
                {
                    if (_cacheInstance == null)
                    {
                        _cacheInstance = new AzureApplicationCertificateCache();
                    }
                }

                return _cacheInstance;
            }
        }

        public void SaveServiceAppInfo(Guid tenantId, string appId, string bootstrapAppId)
        {
            lock (_lockObject)
            {
                // A missing or null entry is first filled from the key vault, or with a blank
                // object, so the client app id already stored survives this update.
                if (!_azureAppCertificateInfos.ContainsKey(tenantId) || _azureAppCertificateInfos[tenantId] == null)
                {
                    _azureAppCertificateInfos[tenantId] = getPermanentStorageManager().GetAppInfoForTenant(tenantId) ?? new AzureAppCertificateInfo();
                }

                _azureAppCertificateInfos[tenantId].TenantGuid = tenantId;
                _azureAppCertificateInfos[tenantId].ServiceAppId = appId;
                _azureAppCertificateInfos[tenantId].BootstrapAppId = bootstrapAppId;
            }

            // The key vault write happens after the lock is released, so the cache holds the new
            // ids before they are stored. If the write fails, they stay cached anyway.
            AzureApplicationPermanentStorageManager permanentStorageManager = getPermanentStorageManager();
            permanentStorageManager.SaveAppInfoServiceAppForTenant(tenantId, appId, bootstrapAppId);
        }

        public void SaveClientAppInfo(Guid tenantId, string appId, string bootstrapAppId)
        {
            lock (_lockObject)
            {
                // Same as the service save; the stored service app id is kept.
                if (!_azureAppCertificateInfos.ContainsKey(tenantId) || _azureAppCertificateInfos[tenantId] == null)
                {
                    _azureAppCertificateInfos[tenantId] = getPermanentStorageManager().GetAppInfoForTenant(tenantId) ?? new AzureAppCertificateInfo();
                }

                _azureAppCertificateInfos[tenantId].TenantGuid = tenantId;
                _azureAppCertificateInfos[tenantId].ClientAppId = appId;
                _azureAppCertificateInfos[tenantId].BootstrapAppId = bootstrapAppId;
            }

            AzureApplicationPermanentStorageManager permanentStorageManager = getPermanentStorageManager();
            permanentStorageManager.SaveAppInfoClientAppForTenant(tenantId, appId, bootstrapAppId);
        }

        public X509Certificate2 GetCertificateForTenant(Guid tenantId)
        {
            ensureAppInfoForTenant(tenantId);

            if (!_azureAppCertificateInfos.ContainsKey(tenantId))
            {
                throw new Exception($"Certificate not configured for tenant {tenantId}.");
            }

            // The certificate does not depend on the tenant: once the tenant's entry is loaded,
            // the one shared service certificate is returned.
            return getPermanentStorageManager().GetCertificateFromStorage();
        }

        public string GetAppServiceId(Guid tenantId)
        {
            ensureAppInfoForTenant(tenantId);
            // An unconfigured tenant's cached entry is null, so it has no service app id: null.
            return _azureAppCertificateInfos[tenantId]?.ServiceAppId;
        }

        public string GetAppClientId(Guid tenantId)
        {
            ensureAppInfoForTenant(tenantId);

            return _azureAppCertificateInfos[tenantId].ClientAppId;
        }

        public string GetAppBootstrapId(Guid tenantId)
        {
            ensureAppInfoForTenant(tenantId);

            return _azureAppCertificateInfos[tenantId].BootstrapAppId;
        }

        private void ensureAppInfoForTenant(Guid tenantGuid)
        {
            // Double-checked fill: the check before the lock skips locking for known tenants, and
            // the check inside stops a second key vault read when two threads miss together.
            // Whatever GetAppInfoForTenant returns, null included, is stored.
            if (_azureAppCertificateInfos.ContainsKey(tenantGuid))
            {
                return;
            }

            lock (_lockObject)
            {
                if (_azureAppCertificateInfos.ContainsKey(tenantGuid))
                {
                    return;
                }

                AzureApplicationPermanentStorageManager permanentStorageManager = getPermanentStorageManager();

                _azureAppCertificateInfos[tenantGuid] = permanentStorageManager.GetAppInfoForTenant(tenantGuid);
            }
        }

        private AzureApplicationPermanentStorageManager getPermanentStorageManager()
        {
            // Builds a new storage manager on each call; its certificate field is static, so this
            // does not reload the certificate.
            return new AzureApplicationPermanentStorageManager(KeyVaultManager);
        }
    }
}

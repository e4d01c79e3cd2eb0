/*
 * Reads, writes and deletes Key Vault secrets, loads certificates as X509Certificate2, and hands
 * out a CryptographyClient bound to one encryption key. Each operation builds a new secret, key or
 * certificate client against KeyVaultUri with a fresh user-assigned managed identity credential.
 * EnsureCertificateValueAsync builds on GetCertificateValueAsync: when the first read fails with
 * 404, it creates a self-signed certificate and reads it again. The encryption key is the only
 * state kept between calls. It is resolved or created on the first GetDefaultCryptographyClient
 * call and reused afterwards.
 */
using Azure.Core;
using Azure.Identity;
using Azure.Security.KeyVault.Certificates;
using Azure.Security.KeyVault.Keys;
using Azure.Security.KeyVault.Keys.Cryptography;
using Azure.Security.KeyVault.Secrets;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Base.Utilities;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.SaaSComponents
{
    public partial class AzureKeyVaultManager : IAzureKeyVaultManager
    {
        /// <summary>
        /// Stays null when AppConstants.KeyVaultUrl is null, and every client factory below passes
        /// it on as it is.
        /// </summary>
        public Uri KeyVaultUri { get; }
        /// <summary>
        /// Filled by ensureEncryptionKey on first use and then shared by every later
        /// GetDefaultCryptographyClient call on this instance.
        /// </summary>
        private KeyVaultKey _encryptionKey;

        public AzureKeyVaultManager()
        {
            KeyVaultUri = AppConstants.KeyVaultUrl == null ? null : new Uri(AppConstants.KeyVaultUrl);
        }

        /// <summary>
        /// A new credential is built on each call, so no client shares a credential object with
        /// another.
        /// </summary>
        private TokenCredential getTokenCredential()
        {
            return new ManagedIdentityCredential(AppConstants.UserAssignedManagedIdentityClientId);
        }

        /// <summary>
        /// Returns the secret's current value. A 404 becomes null, and any other request failure
        /// propagates to the caller.
        /// </summary>
        public async Task<string> GetSecretValueAsync(string secretName)
        {
            await new SynchronizationContextRemover();

            var client = getDefaultSecretClient();
            try
            {
                return (await client.GetSecretAsync(secretName)).Value.Value;
            }
            catch (Azure.RequestFailedException rfExc) when (rfExc.Status == 404)
            {
                // A missing AppInfoSuffixKeyName secret still returns null but is not logged.
                if (secretName != AppConstants.AppInfoSuffixKeyName)
                {
                    LogManager.WriteInformation(rfExc, $"No secret with name: {secretName} found in Key Vault.");
                }
                
                return null;
            }
        }

        /// <summary>
        /// Blocks the calling thread until the async call finishes. GetResult rethrows the original
        /// exception rather than an AggregateException.
        /// </summary>
        public string GetSecretValue(string secretName) => GetSecretValueAsync(secretName).GetAwaiter().GetResult();

        public async Task SetSecretValueAsync(string secretName, string secretValue)
        {
            await new SynchronizationContextRemover();
            await getDefaultSecretClient().SetSecretAsync(secretName, secretValue);
        }

        public void SetSecretValue(string secretName, string secretValue) => SetSecretValueAsync(secretName, secretValue).GetAwaiter().GetResult();

        /// <summary>
        /// Deletes the secret and then purges it, so the name can be used again at once.
        /// </summary>
        public async Task RemoveSecretValueAsync(string secretName)
        {
            await new SynchronizationContextRemover();

            var client = getDefaultSecretClient();
            var operation = await client.StartDeleteSecretAsync(secretName);
            // Purging only works once the soft delete has finished, so the wait must come before
            // the purge.
            await operation.WaitForCompletionAsync();
            await client.PurgeDeletedSecretAsync(secretName);
        }

        public void RemoveSecretValue(string secretName) => RemoveSecretValueAsync(secretName).GetAwaiter().GetResult();

        /// <summary>
        /// Uses the default RSA options and returns the created key through the Response's implicit
        /// conversion.
        /// </summary>
        private async Task<KeyVaultKey> createKey(string keyName)
        {
            var keyResponse = await getDefaultKeyClient().CreateRsaKeyAsync(new CreateRsaKeyOptions(keyName));

            return keyResponse;
        }

        /// <summary>
        /// Reads the certificate through its backing secret, which holds the full PKCS#12 content
        /// and not only the public part. A 404 is not caught here, and EnsureCertificateValueAsync
        /// relies on that.
        /// </summary>
        public async Task<X509Certificate2> GetCertificateValueAsync(string certificateName)
        {
            await new SynchronizationContextRemover();

            var client = getDefaultSecretClient();
            var certificateSecret = await client.GetSecretAsync(certificateName);

            string rawSecret = certificateSecret.Value.Value;

            //Get the cert
            byte[] certBytes = Convert.FromBase64String(rawSecret);
            // The PFX has no password. MachineKeySet puts the private key in the machine key store
            // instead of the user profile.
            return new X509Certificate2(certBytes, (string)null, X509KeyStorageFlags.MachineKeySet);
        }

        public X509Certificate2 GetCertificateValue(string certificateName) => GetCertificateValueAsync(certificateName).GetAwaiter().GetResult();

        public async Task<X509Certificate2> EnsureCertificateValueAsync(string certificateName, string subject)
        {
            await new SynchronizationContextRemover();

            X509Certificate2 certificateValue = null;
            try
            {
                // A 404 here means no certificate exists yet. Other failures propagate unchanged.
                certificateValue = await GetCertificateValueAsync(certificateName);
            }
            catch (Azure.RequestFailedException rfExc) when (rfExc.Status == 404)
            {                
                LogManager.WriteInformation(rfExc, "No certificate found in Key Vault. A self signed certificate will be generated");
                var client = getDefaultCertificateClient();

                CertificatePolicy certificatePolicy = getDefaultCertificatePolicy(subject);
                // The third argument enables the new certificate. The wait makes sure the
                // certificate exists before it is read back.
                var operation = await client.StartCreateCertificateAsync(certificateName, certificatePolicy, true);
                await operation.WaitForCompletionAsync();

                // If this second read fails, the exception leaves the method.
                certificateValue = await GetCertificateValueAsync(certificateName);
            }

            return certificateValue;
        }

        public X509Certificate2 EnsureCertificateValue(string certificateName, string subject) => EnsureCertificateValueAsync(certificateName, subject).GetAwaiter().GetResult();

        private CertificatePolicy getDefaultCertificatePolicy(string subject)
        {
            // Sets a 240-month (20-year) lifetime and auto-renewal at 80 percent of it, which is
            // month 192. Pkcs12 content is what GetCertificateValueAsync decodes from base64.
            CertificatePolicy certificatePolicy = new CertificatePolicy(WellKnownIssuerNames.Self, subject)
            {
                ValidityInMonths = 240,
                ContentType = CertificateContentType.Pkcs12,
                LifetimeActions = { new LifetimeAction(CertificatePolicyAction.AutoRenew)
                    {
                        LifetimePercentage = 80
                    }}
            };

            return certificatePolicy;
        }

        /// <summary>
        /// Builds a new client for each call. Nothing is cached.
        /// </summary>
        private SecretClient getDefaultSecretClient()
        {
            return new SecretClient(KeyVaultUri, getTokenCredential());
        }

        private KeyClient getDefaultKeyClient()
        {
            return new KeyClient(KeyVaultUri, getTokenCredential());
        }

        private CertificateClient getDefaultCertificateClient()
        {
            return new CertificateClient(KeyVaultUri, getTokenCredential());
        }

        /// <summary>
        /// The first call resolves or creates the key. Later calls only wrap the cached key id.
        /// </summary>
        public async Task<CryptographyClient> GetDefaultCryptographyClient()
        {
            await ensureEncryptionKey();
            return new CryptographyClient(_encryptionKey.Id, getTokenCredential());
        }

        private async Task ensureEncryptionKey()
        {
            // Once the key is cached, Key Vault is not contacted again.
            if (_encryptionKey != null)
            {
                return;
            }

            _encryptionKey = await getKey(AppConstants.EncryptionKeyName);

            if (_encryptionKey == null)
            {
                // When getKey returns null, an RSA key is created under the same name and cached.
                _encryptionKey = await createKey(AppConstants.EncryptionKeyName);
            }
        }
    }
}

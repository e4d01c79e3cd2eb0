/*
 * Wraps Azure Key Vault access to secrets, certificates and a default CryptographyClient. Every
 * operation except getting the cryptography client comes in both synchronous and Task-based forms.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Azure.Security.KeyVault.Keys.Cryptography;

namespace MivaVex.SecurityManager.Base.SaaSComponents
{
    public interface IAzureKeyVaultManager
    {
        Task<string> GetSecretValueAsync(string secretName);

        string GetSecretValue(string secretName);

        Task SetSecretValueAsync(string secretName, string secretValue);

        void SetSecretValue(string secretName, string secretValue);

        Task RemoveSecretValueAsync(string secretName);

        void RemoveSecretValue(string secretName);

        Task<X509Certificate2> GetCertificateValueAsync(string certificateName);
        X509Certificate2 GetCertificateValue(string certificateName);

        /// <summary>
        /// The Ensure variants take a subject as well as a name, unlike the plain getters, and
        /// return the certificate.
        /// </summary>
        Task<X509Certificate2> EnsureCertificateValueAsync(string certificateName, string subject);
        X509Certificate2 EnsureCertificateValue(string certificateName, string subject);

        Task<CryptographyClient> GetDefaultCryptographyClient();
    }
}

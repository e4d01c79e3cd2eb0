/*
 * Encrypts and decrypts strings with RSA-OAEP through the default key-vault cryptography client.
 * Text is UTF-8 encoded before encryption and the ciphertext is returned as Base64.
 * DecryptStringAsync reverses these steps in the opposite order, so it accepts only output that
 * EncryptStringAsync produced with the same default key.
 */
using Azure.Security.KeyVault.Keys.Cryptography;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class EncryptionService : IEncryptionService
    {
        private readonly IAzureKeyVaultManager _keyVaultManager;

        public EncryptionService(IAzureKeyVaultManager keyVaultManager)
        {
            _keyVaultManager = keyVaultManager;
        }

        public async Task<string> EncryptStringAsync(string input)
        {
            // A new client is fetched on every call rather than kept in a field.
            CryptographyClient cryptographyClient = await _keyVaultManager.GetDefaultCryptographyClient();

            // RSA limits plaintext length: with a 2048-bit key, OAEP over SHA-1 allows at most 214
            // bytes (256 − 42), so longer UTF-8 input fails.
            byte[] inputBytes = Encoding.UTF8.GetBytes(input);

            // Encrypt using RSA-OAEP
            var encryptResult = await cryptographyClient.EncryptAsync(EncryptionAlgorithm.RsaOaep, inputBytes);
            byte[] ciphertext = encryptResult.Ciphertext;

            // Convert the byte array to a Base64 encoded string
            string base64EncodedString = Convert.ToBase64String(ciphertext);

            return base64EncodedString;
        }

        public async Task<string> DecryptStringAsync(string base64EncodedString)
        {
            CryptographyClient cryptographyClient = await _keyVaultManager.GetDefaultCryptographyClient();

            // Convert the Base64 encoded string to a byte array
            byte[] ciphertext = Convert.FromBase64String(base64EncodedString);

            // Decrypt using RSA-OAEP
            var decryptResult = await cryptographyClient.DecryptAsync(EncryptionAlgorithm.RsaOaep, ciphertext);
            byte[] plaintext = decryptResult.Plaintext;

            string output = Encoding.UTF8.GetString(plaintext);

            return output;
        }
    }
}

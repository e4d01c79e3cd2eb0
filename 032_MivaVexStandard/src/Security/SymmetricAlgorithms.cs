using System;
using System.Security.Cryptography;
using System.Text;

namespace MivaVex.Standard.Security
{
    /// <summary>
    /// AES in CBC mode with a key derived from a passphrase by PasswordDeriveBytes; the text form
    /// of the cipher is Base64. Encrypt and decrypt must get the same salt, hash, iterations, IV
    /// (16 ASCII characters) and key size in bits.
    /// </summary>
    public static class SymmetricAlgorithms
    {
        public static string EncryptAES(string plainText, string passPhrase, string salt, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            // Null or empty text gives "" and never reaches the cipher; "" also decrypts to "", so
            // empty values round-trip.
            if (string.IsNullOrEmpty(plainText))
            {
                return "";
            }

            byte[] cipher = transform(Encoding.UTF8.GetBytes(plainText), passPhrase, salt, hashAlgorithm, passwordIterations, initVector, keySize, true);
            return Convert.ToBase64String(cipher);
        }

        public static string DecryptAES(string cipherText, string passPhrase, string salt, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return "";
            }

            // Text that is not Base64 throws FormatException before any decryption.
            byte[] plain = transform(Convert.FromBase64String(cipherText), passPhrase, salt, hashAlgorithm, passwordIterations, initVector, keySize, false);
            return Encoding.UTF8.GetString(plain);
        }

        private static byte[] transform(byte[] input, string passPhrase, string salt, string hashAlgorithm, int passwordIterations, string initVector, int keySize, bool encrypt)
        {
            // The same passphrase, ASCII salt, hash and iteration count always derive the same key
            // bytes.
            using (var password = new PasswordDeriveBytes(passPhrase, Encoding.ASCII.GetBytes(salt), hashAlgorithm, passwordIterations))
            using (Aes aes = Aes.Create())
            {
                // Padding stays at the default PKCS7, so the cipher is a whole number of 16-byte
                // blocks; 5 bytes of text give 16.
                aes.Mode = CipherMode.CBC;
                // keySize is in bits: 256 gives a 32-byte key. AES accepts only 128, 192 or 256.
                byte[] keyBytes = password.GetBytes(keySize / 8);
                // AES needs a 16-byte IV, so any other length makes CreateEncryptor or
                // CreateDecryptor throw.
                byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);

                using (ICryptoTransform cryptoTransform = encrypt ? aes.CreateEncryptor(keyBytes, initVectorBytes) : aes.CreateDecryptor(keyBytes, initVectorBytes))
                {
                    return cryptoTransform.TransformFinalBlock(input, 0, input.Length);
                }
            }
        }
    }
}

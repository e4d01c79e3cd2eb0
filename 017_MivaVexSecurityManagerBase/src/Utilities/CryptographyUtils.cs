/*
 * Stateless helpers for a Base64 SHA-256 digest and for AES-CBC encryption with a key derived from
 * a passphrase. EncryptAES and DecryptAES take the same seven settings and derive the key the same
 * way. A ciphertext therefore decrypts only when every setting matches the one used to encrypt it,
 * and the Base64 text is all that passes between them.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public class CryptographyUtils
    {
        /// <summary>
        /// Hashes the UTF-8 bytes and Base64-encodes the 32-byte digest, so the result is always 44
        /// characters; null input throws from GetBytes.
        /// </summary>
        public static string CalculateSha256Hash(string inputString)
        {
            using (var sha256 = new SHA256CryptoServiceProvider())
            {
                var inputBytes = Encoding.UTF8.GetBytes(inputString);
                var hash = sha256.ComputeHash(inputBytes);
                var outputString = Convert.ToBase64String(hash);
                return outputString;
            }
        }

        public static string EncryptAES(string plainText, string passphrase, string salt, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            // Null and empty both map to "", matching DecryptAES, which returns "" for "".
            if (string.IsNullOrEmpty(plainText))
                return "";

            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(salt);
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // A new PasswordDeriveBytes on each call restarts its byte stream, so the same inputs
            // yield the same key here and in DecryptAES.
            using (var password = new PasswordDeriveBytes(passphrase, saltValueBytes, hashAlgorithm, passwordIterations))
            {
                using (var symmetricKey = new AesCryptoServiceProvider())
                {
                    // keySize is in bits, so 256 takes 32 derived bytes for AES-256. The IV's
                    // ASCII bytes must equal the 16-byte AES block size, or CreateEncryptor
                    // throws.
                    byte[] keyBytes = password.GetBytes(keySize / 8);
                    symmetricKey.Mode = CipherMode.CBC;
                    ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                            // Writes the final padded block before the buffer is read; without it
                            // the last block would be missing from the output.
                            cryptoStream.FlushFinalBlock();
                            byte[] cipherTextBytes = memoryStream.ToArray();
                            string cipherText = Convert.ToBase64String(cipherTextBytes);
                            return cipherText;
                        }
                    }
                }
            }
        }

        public static string DecryptAES(string cipherText, string passphrase, string salt, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            if (cipherText == "")
                return "";

            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(salt);
            // Invalid Base64 throws FormatException, and null throws here too, since only the
            // exact empty string is short-circuited.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            using (var password = new PasswordDeriveBytes(passphrase, saltValueBytes, hashAlgorithm, passwordIterations))
            {
                using (var symmetricKey = new AesCryptoServiceProvider())
                {
                    byte[] keyBytes = password.GetBytes(keySize / 8);
                    symmetricKey.Mode = CipherMode.CBC;
                    ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

                    using (var memoryStream = new MemoryStream(cipherTextBytes))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // A buffer the length of the ciphertext is enough, because padding
                            // makes the ciphertext longer than the plaintext.
                            byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                            string plainText = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount); ;
                            return plainText;
                        }
                    }
                }
            }
        }
    }
}

/*
 * Encrypts and decrypts strings with Windows DPAPI (ProtectedData), using a fixed extra entropy
 * value and either the user or the machine scope. Protect turns the text into ASCII bytes,
 * encrypts them and returns base64. Unprotect reverses these steps and returns an empty string
 * when decryption fails.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MivaVex.SecurityManager.Business.Security
{
    public class ProtectData
    {
        /// <summary>
        /// Protect and Unprotect must use the same entropy, or decryption throws.
        /// </summary>
        private static readonly byte[] _aditionalEntropy = { 0x00, 0x01, 0x02, 0x03, 0x04 };
        private readonly DataProtectionScope _dataProtectionScope;

        /// <summary>
        /// Any value other than CurrentUser selects LocalMachine scope. Data protected under one
        /// scope cannot be unprotected under the other.
        /// </summary>
        public ProtectData(DataProtectionScopeEnum dataProtectionScope)
        {
            if (dataProtectionScope == DataProtectionScopeEnum.CurrentUser)
            {
                _dataProtectionScope = DataProtectionScope.CurrentUser;
            }
            else
            {
                _dataProtectionScope = DataProtectionScope.LocalMachine;
            }
        }

        public string Protect(string data)
        {
            // Encoding to base64 and decoding straight back gives the same ASCII bytes. For
            // example, "abc" becomes "YWJj" and then bytes 61 62 63, which are then encrypted.
            return Convert.ToBase64String(Protect(Convert.FromBase64String(EncodeTo64(data))));
        }

        private byte[] Protect(byte[] data)
        {
            return ProtectedData.Protect(data, _aditionalEntropy, _dataProtectionScope);
        }

        public string Unprotect(string data)
        {
            try
            {
                // Invalid base64 input throws a FormatException, which is not caught here.
                return DecodeFrom64(Convert.ToBase64String(Unprotect(Convert.FromBase64String(data))));
            }
            catch (CryptographicException)
            {
                // A wrong scope, another user or machine, or altered bytes give an empty string
                // instead of an exception.
                return string.Empty;
            }
        }

        private byte[] Unprotect(byte[] data)
        {
            return ProtectedData.Unprotect(data, _aditionalEntropy, _dataProtectionScope);
        }

        private string EncodeTo64(string toEncode)
        {
            byte[] toEncodeAsBytes = Encoding.ASCII.GetBytes(toEncode);
            return Convert.ToBase64String(toEncodeAsBytes);
        }

        private string DecodeFrom64(string encodedData)
        {
            byte[] encodedDataAsBytes = Convert.FromBase64String(encodedData);
            return Encoding.ASCII.GetString(encodedDataAsBytes);
        }
    }
}

using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace MivaVex.Standard.IL
{
    /// <summary>
    /// Reads and checks authenticated licences. A licence is the XML element AuthenticatedLicense
    /// holding ProductName, SerialNo, ProductInfo, ComputerID and AuthenticationSignature; the
    /// signature is the licensing server's RSA (PKCS#1, SHA-256) signature of those four values,
    /// one a line, and is checked with the server's public key from the product's public licence
    /// parameters (ServerRSAKeyValue). Only the server's private key, which the product does not
    /// hold, can make a licence that passes.
    /// </summary>
    public class AuthenticatedLicenseProvider
    {
        private static string _productName;
        private static string _serverPublicKeyXml;

        private readonly string _computerId;

        public AuthenticatedLicenseProvider(string computerId)
        {
            _computerId = computerId;
        }

        /// <summary>
        /// Takes the product's public licence parameters (the AuthenticatedLicenseParameters XML).
        /// </summary>
        public static void SetParameters(string licenseParameters)
        {
            if (string.IsNullOrEmpty(licenseParameters))
            {
                throw new ArgumentNullException(nameof(licenseParameters));
            }

            var doc = new XmlDocument();
            doc.LoadXml(licenseParameters);
            XmlNode productName = doc.SelectSingleNode("/AuthenticatedLicenseParameters/EncryptedLicenseParameters/ProductName");
            XmlNode serverKey = doc.SelectSingleNode("/AuthenticatedLicenseParameters/ServerRSAKeyValue");
            if (productName == null || serverKey == null)
            {
                throw new ArgumentException("The licence parameters name no product or no server key.", nameof(licenseParameters));
            }

            _productName = productName.InnerText;
            _serverPublicKeyXml = "<RSAKeyValue>" + serverKey.InnerXml + "</RSAKeyValue>";
        }

        /// <summary>
        /// The licence the text holds, or null when it holds no AuthenticatedLicense element.
        /// </summary>
        public AuthenticatedLicense ReadLicenseFromString(string licenseText)
        {
            var doc = new XmlDocument();
            doc.LoadXml(licenseText);
            XmlElement root = doc.GetElementsByTagName("AuthenticatedLicense")[0] as XmlElement;
            if (root == null)
            {
                return null;
            }

            int.TryParse(root["SerialNo"]?.InnerText, out int serialNo);
            return new AuthenticatedLicense
            {
                ProductName = root["ProductName"]?.InnerText,
                SerialNo = serialNo,
                ProductInfo = root["ProductInfo"]?.InnerText,
                ComputerID = root["ComputerID"]?.InnerText,
                AuthenticationSignature = root["AuthenticationSignature"]?.InnerText,
                Status = AuthenticatedLicenseStatus.Unvalidated
            };
        }

        /// <summary>
        /// Sets the licence's Status, and throws with the reason when it is not Valid.
        /// </summary>
        public void ValidateLicense(AuthenticatedLicense license)
        {
            license.Status = checkStatus(license);
            if (license.Status != AuthenticatedLicenseStatus.Valid)
            {
                ShowInvalidStatusMessage(license);
            }
        }

        /// <summary>
        /// Reports why the licence is not valid by throwing with that message.
        /// </summary>
        public void ShowInvalidStatusMessage(AuthenticatedLicense license)
        {
            switch (license.Status)
            {
                case AuthenticatedLicenseStatus.Valid:
                    return;
                case AuthenticatedLicenseStatus.InvalidComputer:
                    throw new InvalidOperationException("The license is not valid for this computer.");
                case AuthenticatedLicenseStatus.InvalidProduct:
                    throw new InvalidOperationException("The license is not for this product.");
                case AuthenticatedLicenseStatus.InvalidSignature:
                    throw new InvalidOperationException("The license has an invalid signature.");
                default:
                    throw new InvalidOperationException("The license has not been validated.");
            }
        }

        private AuthenticatedLicenseStatus checkStatus(AuthenticatedLicense license)
        {
            if (_serverPublicKeyXml == null)
            {
                throw new InvalidOperationException("SetParameters must be called before a licence is validated.");
            }

            byte[] signature;
            try
            {
                signature = Convert.FromBase64String(license.AuthenticationSignature ?? "");
            }
            catch (FormatException)
            {
                return AuthenticatedLicenseStatus.InvalidSignature;
            }

            byte[] signedData = Encoding.UTF8.GetBytes(string.Join("\n", license.ProductName, license.SerialNo, license.ProductInfo, license.ComputerID));
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(_serverPublicKeyXml);
                if (signature.Length == 0 || !rsa.VerifyData(signedData, "SHA256", signature))
                {
                    return AuthenticatedLicenseStatus.InvalidSignature;
                }
            }

            if (!string.Equals(license.ProductName, _productName, StringComparison.Ordinal))
            {
                return AuthenticatedLicenseStatus.InvalidProduct;
            }

            if (!string.Equals(license.ComputerID, _computerId, StringComparison.OrdinalIgnoreCase))
            {
                return AuthenticatedLicenseStatus.InvalidComputer;
            }

            return AuthenticatedLicenseStatus.Valid;
        }
    }
}

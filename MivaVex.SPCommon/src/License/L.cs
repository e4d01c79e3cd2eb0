using System;
using System.Globalization;
using System.Net;
using System.Xml;
using MivaVex.Standard.IL;
using MivaVex.Standard.Product;

namespace MivaVex.SPCommon.License
{
    /// <summary>
    /// The licence check. A licence passes only when the licensing server's signature over it
    /// verifies with the server key in the product's public licence parameters for its version
    /// (MivaVex.Standard.IL.AuthenticatedLicenseProvider), and it is issued for this computer's
    /// host name.
    /// Its ProductInfo is "edition[;yyyyMMdd]": edition TP is a trial, C a consultant licence; the
    /// date is the last day it is valid.
    /// </summary>
    public static class L
    {
        private static readonly object _sync = new object();
        private static bool _resolved;
        private static LSE _status = LSE.NotValid;
        private static string _edition;
        private static DateTime? _validTo;

        public static LSE Stat()
        {
            lock (_sync)
            {
                if (!_resolved)
                {
                    resolve();
                    _resolved = true;
                }

                if (_validTo != null && _validTo.Value < DateTime.Now.Date)
                {
                    if (_status == LSE.InTrial)
                    {
                        _status = LSE.TrialExpired;
                    }
                    else if (_status == LSE.Valid)
                    {
                        _status = LSE.Expired;
                    }
                }

                return _status;
            }
        }

        /// <summary>
        /// Days left of a trial or a time-limited licence; 0 when none are left or the licence
        /// does not pass.
        /// </summary>
        public static int RemD
        {
            get
            {
                LSE status = Stat();
                if ((status != LSE.InTrial && status != LSE.Valid) || _validTo == null)
                {
                    return 0;
                }
                return (int)(_validTo.Value - DateTime.Now.Date).TotalDays + 1;
            }
        }

        /// <summary>
        /// True for a consultant licence that passes.
        /// </summary>
        public static bool Cons
        {
            get { return Stat() == LSE.Valid && _edition == "C"; }
        }

        /// <summary>
        /// Drops the resolved status, so the next check reads the licence again.
        /// </summary>
        public static void Reset()
        {
            lock (_sync)
            {
                _resolved = false;
                _status = LSE.NotValid;
                _edition = null;
                _validTo = null;
            }
        }

        private static void resolve()
        {
            ILicenseInfoProvider provider = LicenseInfoProvider.Current;
            string text = provider == null ? null : provider.GetLicenseText();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            AuthenticatedLicense license;
            try
            {
                AuthenticatedLicenseProvider.SetParameters(LicenseManager.GetPublicLicenseParameters(ProductFamilyEnum.SPDocKit, provider.MajorVersion));
                var licenseProvider = new AuthenticatedLicenseProvider(Dns.GetHostEntry("").HostName);
                license = licenseProvider.ReadLicenseFromString(text);
                if (license == null)
                {
                    return;
                }
                licenseProvider.ValidateLicense(license);
            }
            catch (InvalidOperationException)
            {
                return;
            }
            catch (XmlException)
            {
                return;
            }

            string[] productInfo = (license.ProductInfo ?? "").Split(';');
            _edition = productInfo[0];
            DateTime validTo;
            if (productInfo.Length > 1 && DateTime.TryParseExact(productInfo[1], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out validTo))
            {
                _validTo = validTo;
            }
            _status = _edition == "TP" ? LSE.InTrial : LSE.Valid;
        }
    }
}

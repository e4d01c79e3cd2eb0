/*
 * Activates, checks and parses XML license strings whose root element is AuthenticatedLicense.
 * ActivateWithLicenseString runs the provider's validation, an RSA signature check over selected
 * fields, an expiry check, a 72-hour timestamp window and an FQDN match. It then saves the
 * decrypted RegisteredTo as a global option, adds AES-encrypted InstalledOn and ActivatedOn
 * elements, writes the result to permanent storage and calls L.Reset. L later checks the stored
 * string again through AdditionalSignatureCheck with verifyInstalledOn set, which needs those
 * added elements to decrypt correctly. GetLicenseData collects L's values into a DTO with a status
 * message, and each failure sets the shared static ErrorMessage.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.SecurityManager.Repository;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.Standard;
using MivaVex.Standard.IL;
using MivaVex.SecurityManager.Business.SaaSComponents;
using System.IO;

namespace MivaVex.SecurityManager.Business.Activation
{
    /// <summary>
    /// Class for enabling generating, activating and deactivating license.
    /// </summary>
    public class LicenseManager
    {
        #region ========================================== VARIABLES ============================================
        //Algorithms to encrypt a license file using Rijndael (Z1-z5)
        static string _rijndaelPassPhrase = "<RIJNDAEL_PASSPHRASE>"; // can be any string
        /// <summary>
        /// Every EncryptAES and DecryptAES call in this class uses this whole set of settings.
        /// Values encrypted at activation are decrypted with the same set on each later check, so
        /// licenses already in storage depend on these settings staying the same.
        /// </summary>
        static string _rijndaelSalt = "<RIJNDAEL_SALT>"; // can be any string
        static string _rijndaelHash = "SHA1"; // can be "MD5"
        static int _rijndaelNumIterations = 1; // can be any number
        static string _rijndaelInitVector = "0473956284739501"; // must be 16 bytes -  If you change any of these parameters on the low security side, you'll need to change them on the high security side too
        static int _rijndaelKeySize = 256; // can be 192 or 128

        /// <summary>
        /// A base64 CSP key blob, imported only to verify AdditionalSignature.
        /// </summary>
        static string _cspPublicKeyOnky = "BgIAAACkAABSU0ExAAQAAAEAAQAvo2s5X6aeG9SKnXNtamWCu2BsaZZUnCzLMakJ5lGFU/754ZlPexbsvAVdBJ4r6+Wxq389qpnV/byNTOciFARr6IITsLOPYIh6SJjSrBXDCKgyqLKVhFsMRYXORPkvRjyvpmUj81S/MlKv4ecgYmd9oGOKdrLpOUhkq5VNa99hvw== ";

        /// <summary>
        /// Static, so one value is shared by all callers. It is overwritten by the last failure and
        /// never cleared on success, so read it only after a call returns false.
        /// </summary>
        private static string _errorMessage;
        #endregion ======================================== VARIABLES ============================================

        #region ========================================== PROPERTIES ============================================
        /// <summary>
        /// Get last error message.
        /// </summary>
        public static string ErrorMessage => _errorMessage;

        #endregion ======================================== PROPERTIES ============================================

        #region ========================================== METHODS ============================================

        private const string _xmlRootTagName = "AuthenticatedLicense";

        /// <summary>
        /// The activation path uses this overload. It skips the InstalledOn and ActivatedOn checks
        /// because those elements are added only after a successful activation.
        /// </summary>
        internal static bool AdditionalSignatureCheck(string licenseStr, out DateTime validUntil)
        {
            return AdditionalSignatureCheck(licenseStr, false, out validUntil, out var adOn);
        }

        [Obsolete("Koristi stare i nesigurne algoritme za signanje (SHA1) koji ne mogu samo ovdje izmjeniti bez da sve ne strgam")]
        internal static bool AdditionalSignatureCheck(string licenseStr, bool verifyInstalledOn, out DateTime validUntil, out DateTime activatedOnDateTime)
        {
            // Each out value keeps its default unless its step runs; validUntil is set only when
            // ValidTo is present.
            validUntil = DateTimeUtils.NeverValue;
            activatedOnDateTime = DateTime.MinValue;
            try
            {
                var lp = ParseLicenseFile(licenseStr);


                if (string.IsNullOrEmpty(lp.AdditionalSignature))
                {
                    _errorMessage = Business.Properties.Resources.Licensing_LicenseFileHasAnInvalidSignature;
                    return false;
                }

                if (string.IsNullOrEmpty(lp.Guid))
                {
                    _errorMessage = Business.Properties.Resources.Licensing_LicenseFileIsInvalid;
                    return false;
                }

                UTF8Encoding encoding = new UTF8Encoding();
                SHA1 sha = SHA1.Create();
                byte[] hashval;
                // The signed text joins RegisteredTo, Timestamp, UserId, FQDN and, if present,
                // ValidTo with no separators. A missing UserId or FQDN is null and joins as an
                // empty string.
                if (!string.IsNullOrEmpty(lp.ValidTo))
                {
                    hashval = sha.ComputeHash(encoding.GetBytes(lp.RegisteredTo + lp.Timestamp + lp.UserId + lp.FQDN + lp.ValidTo));
                    // DateTime.Parse uses the current culture; a value it cannot read throws and
                    // ends in the general catch as an invalid license.
                    validUntil = DateTime.Parse(lp.ValidTo);
                }
                else
                {
                    hashval = sha.ComputeHash(encoding.GetBytes(lp.RegisteredTo + lp.Timestamp + lp.UserId + lp.FQDN));
                }

                // Creating the byte array to hold the signed hash, which we got in AdditionalSignature parameter
                byte[] bSignature = Convert.FromBase64String(lp.AdditionalSignature);

                using (RSACryptoServiceProvider rsaCsp = new RSACryptoServiceProvider())
                {
                    rsaCsp.ImportCspBlob(Convert.FromBase64String(_cspPublicKeyOnky));

                    // The SHA1 hash of the concatenation must match the signature decoded from
                    // AdditionalSignature; any edit to those fields fails here.
                    if (!rsaCsp.VerifyHash(hashval, null, bSignature))
                    {
                        _errorMessage = Business.Properties.Resources.Licensing_LicenseFileHasAnInvalidSignature;
                        return false;
                    }
                }

                if (!verifyInstalledOn)
                {
                    return true;
                }


                //Decrypt InstalledOn with rijndael algoritm
                if (!string.IsNullOrEmpty(lp.InstalledOn))
                {
                    // InstalledOn must decrypt to exactly this machine's FQDN, compared ordinally
                    // and so case-sensitively. A license copied from another machine fails here.
                    if (string.CompareOrdinal(CryptographyUtils.DecryptAES(lp.InstalledOn, _rijndaelPassPhrase, _rijndaelSalt, _rijndaelHash, _rijndaelNumIterations, _rijndaelInitVector,
                        _rijndaelKeySize), EnvironmentData.Current.FQDN) != 0)
                    {
                        _errorMessage = Business.Properties.Resources.Licensing_LicenseFileIsInvalid;
                        return false;
                    }
                }
                else
                {
                    _errorMessage = Business.Properties.Resources.Licensing_LicenseFileIsInvalid;
                    return false;
                }


                if (!string.IsNullOrEmpty(lp.ActivatedOn))
                {
                    // ActivateWithLicenseString writes ActivatedOn in round-trip "o" format, which
                    // TryParse reads back into activatedOnDateTime.
                    if (!DateTime.TryParse(CryptographyUtils.DecryptAES(lp.ActivatedOn, _rijndaelPassPhrase, _rijndaelSalt, _rijndaelHash, _rijndaelNumIterations, _rijndaelInitVector,
                        _rijndaelKeySize), out activatedOnDateTime))
                    {
                        _errorMessage = Business.Properties.Resources.Licensing_LicenseFileIsInvalid;
                        return false;
                    }
                }
                else
                {
                    _errorMessage = Business.Properties.Resources.Licensing_LicenseFileIsInvalid;
                    return false;
                }

                return true;
            }
            catch (XmlException xmle)
            {
                // Malformed XML is reported as corrupted; any other exception, such as bad base64
                // or a failed decryption, is reported as invalid. Both are logged.
                _errorMessage = Business.Properties.Resources.Licensing_LicenseFileIsCorrupted;
                LogManager.WriteException(xmle, "", false);
                return false;
            }
            catch (Exception ex)
            {
                _errorMessage = Business.Properties.Resources.Licensing_LicenseFileIsInvalid;
                LogManager.WriteException(ex, "", false);
                return false;
            }
        }

        public static bool ActivateWithLicenseFile(string path)
        {
            // Exceptions from reading the file are not caught here and reach the caller.
            var licStr = File.ReadAllText(path);
            return ActivateWithLicenseString(licStr);
        }

        /// <summary>
        /// Check and Activate license by searching GUID, fqdn, signing and expiration date in license file
        /// </summary>
        /// <param name="license"></param>
        /// <returns></returns>
        public static bool RefreshWithLicenseString(string license)
        {
            // Runs the same steps, but accepts a license whose ValidTo has passed; the timestamp
            // window and FQDN match still apply.
            return ActivateWithLicenseString(license, checkIfExpired: false);
        }

        public static bool ActivateWithLicenseString(string license)
        {
            return ActivateWithLicenseString(license, true);
        }

        /// <summary>
        /// Check and Activate license by searching GUID, fqdn, signing and expiration date in license file
        /// </summary>
        /// <param name="license"></param>
        /// <returns></returns>
        public static bool ActivateWithLicenseString(string license, bool checkIfExpired)
        {
            try
            {
                // Parsing first makes malformed XML fail as an XmlException before the provider is
                // used; the parsed values feed the expiry, timestamp and FQDN checks below.
                var lp = ParseLicenseFile(license);

                AuthenticatedLicenseProvider.SetParameters(L.LP);

                var provider = new AuthenticatedLicenseProvider(EnvironmentData.Current.FQDN);

                var lic = provider.ReadLicenseFromString(license);

                if (lic == null)
                {
                    _errorMessage = Business.Properties.Resources.Licensing_LicenseFileIsInvalid;
                    return false;
                }

                provider.ValidateLicense(lic);

                if (lic.Status != AuthenticatedLicenseStatus.Valid)
                {
                    // InvalidComputer fails with a message that names both computer IDs. Any other
                    // non-valid status fails only if ShowInvalidStatusMessage throws; if it
                    // returns normally, activation goes on.
                    if (lic.Status == AuthenticatedLicenseStatus.InvalidComputer)
                    {
                        _errorMessage = string.Format(Business.Properties.Resources.Licensing_InvalidComputerMessage, lic.ComputerID, EnvironmentData.Current.FQDN);
                        return false;
                    }
                    else
                    {
                        try
                        {
                            provider.ShowInvalidStatusMessage(lic);
                        }
                        catch (Exception ex)
                        {
                            _errorMessage = ex.Message;
                            return false;
                        }
                    }
                }

                DateTime validTo;
                // Only the signature is checked here, since the stored InstalledOn and ActivatedOn
                // elements are not there yet.
                if (!AdditionalSignatureCheck(license, out validTo))
                {
                    return false;
                }

                //check if license is expired
                DateTime dt = DateTime.Parse(lp.ValidTo);
                // Compares local calendar dates, so a license valid until today is still accepted.
                // An empty ValidTo makes the Parse above throw, which ends in the general catch.
                if (checkIfExpired && dt.Date < DateTime.Now.Date)
                {
                    _errorMessage = Business.Properties.Resources.Licensing_ThisLicenseHasAlreadyExpired;
                    return false;
                }

                //check timestamp validity
                DateTime timestamp = DateTime.Parse(lp.Timestamp);
                // The issue timestamp must lie within 72 hours of now in either direction. For
                // example, 80 hours old gives 80 > 72 and is rejected; 10 hours ahead gives -10
                // and is accepted; 73 hours ahead gives -73 and is rejected with the same message.
                if ((DateTime.UtcNow - timestamp.ToUniversalTime()).TotalHours > 72)
                {
                    _errorMessage = Business.Properties.Resources.Licensing_TheLicenseOlderThan72H;
                    return false;
                }
                else if ((DateTime.UtcNow - timestamp.ToUniversalTime()).TotalHours < -72)
                {
                    _errorMessage = Business.Properties.Resources.Licensing_TheLicenseOlderThan72H;
                    return false;
                }

                //check FQDN validity
                if (string.Compare(EnvironmentData.Current.FQDN, lp.FQDN, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // The case-insensitive compare fails when the license has no Fqdn element,
                    // because a non-null string never equals null.
                    _errorMessage = string.Format(Business.Properties.Resources.Licensing_ConsultantInvalidComputer, lp.FQDN, EnvironmentData.Current.FQDN);
                    return false;
                }

                //Decrypt RegisteredTo with rijndael algoritm
                try
                {
                    // The signature covers RegisteredTo in its encrypted form; it is decrypted
                    // only to save it as a global option. A failure here is logged and does not
                    // stop activation.
                    var rt = CryptographyUtils.DecryptAES(lp.RegisteredTo, _rijndaelPassPhrase, _rijndaelSalt, _rijndaelHash, _rijndaelNumIterations, _rijndaelInitVector,
                                   _rijndaelKeySize);

                    globalOptionsService().UpdateOption(OptionIDEnum.RegisteredTo, rt).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex, "", false);
                }

                //Encrypt fqdn
                var ecfqdn = CryptographyUtils.EncryptAES(EnvironmentData.Current.FQDN, _rijndaelPassPhrase, _rijndaelSalt, _rijndaelHash, _rijndaelNumIterations, _rijndaelInitVector,
                                _rijndaelKeySize);
                // The element goes just before the first closing root tag, after the signature
                // check, and InstalledOn is not part of the signed text. If that tag is missing,
                // IndexOf gives -1 and Insert throws into the general catch.
                ecfqdn = "  <InstalledOn>" + ecfqdn + "</InstalledOn>\r\n";
                license = license.Insert(license.IndexOf("</AuthenticatedLicense>"), ecfqdn);

                // Local time in round-trip "o" format, so the later TryParse in
                // AdditionalSignatureCheck can read it back.
                var adnow = CryptographyUtils.EncryptAES(DateTime.Now.ToString("o"), _rijndaelPassPhrase, _rijndaelSalt, _rijndaelHash, _rijndaelNumIterations, _rijndaelInitVector,
                                _rijndaelKeySize);
                adnow = "  <ActivatedOn>" + adnow + "</ActivatedOn>\r\n";
                license = license.Insert(license.IndexOf("</AuthenticatedLicense>"), adnow);

                // If saving throws, the general catch returns false and L keeps its old cached
                // state.
                LicensePermanentStorageManager.SaveLicenseStringToStorage(license);

                // Without this, L would keep its cached status, and a cached null string would
                // delay reading storage for up to ten minutes.
                L.Reset();
                return true;
            }
            catch (XmlException xmle)
            {
                LogManager.WriteException(xmle, "", false);
                _errorMessage = Business.Properties.Resources.Licensing_LicenseFileIsCorrupted;
                return false;
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "", false);
                _errorMessage = Business.Properties.Resources.Common_UnexpectedError;
                return false;
            }
        }


        /// <summary>
        /// Get currently active global options directly via global options serivce
        /// This function is used since we don't want to fetch cached options
        /// </summary>
        /// <returns></returns>
        private static GlobalOptionsService globalOptionsService()
        {
            return new GlobalOptionsService(
                           new GlobalOptionsRepository(AutoMapperConfig.ConfigureMapper()),
                           new Base.DefaultDateTimeProvider());
        }

        /// <summary>
        /// Returns parameters read from license file
        /// </summary>
        /// <param name="licenseStr"></param>
        /// <returns></returns>
        public static LicenseFileParameters ParseLicenseFile(string licenseStr)
        {
            // Guid defaults to null so that a missing ComputerID is rejected; FQDN and UserId stay
            // null when absent.
            LicenseFileParameters lp = new LicenseFileParameters();
            lp.Guid = null;
            lp.RegisteredTo = "";
            lp.ValidTo = "";
            lp.Timestamp = "";
            lp.AdditionalSignature = "";
            lp.InstalledOn = "";
            lp.ActivatedOn = "";

            XmlDocument doc = new XmlDocument();
            // LoadXml throws XmlException on malformed input; the callers turn that into the
            // "corrupted" message.
            doc.LoadXml(licenseStr);
            // If there is no AuthenticatedLicense element, root is null, every lookup returns null
            // and all defaults stay.
            XmlElement root = (XmlElement)doc.GetElementsByTagName(_xmlRootTagName)[0];


            //Find first node with specified tag name
            //we do it this way because license file can have values for subtags and tags with same name. In that case we
            //need first tag that is not for subtag.


            XmlElement node = readFirstXmlElementWithTagName(root, "ComputerID");
            if (node != null)
            {
                lp.Guid = node.InnerText;
            }

            node = readFirstXmlElementWithTagName(root, "RegisteredTo");
            if (node != null)
            {
                lp.RegisteredTo = node.InnerText;
            }

            node = readFirstXmlElementWithTagName(root, "TimeStamp");
            if (node != null)
            {
                lp.Timestamp = node.InnerText;
            }

            node = readFirstXmlElementWithTagName(root, "ValidTo");
            if (node != null)
            {
                lp.ValidTo = node.InnerText;
            }


            node = readFirstXmlElementWithTagName(root, "AdditionalSignature");
            if (node != null)
            {
                lp.AdditionalSignature = node.InnerText;
            }

            node = readFirstXmlElementWithTagName(root, "InstalledOn");
            if (node != null)
            {
                lp.InstalledOn = node.InnerText;
            }

            node = readFirstXmlElementWithTagName(root, "ActivatedOn");
            if (node != null)
            {
                lp.ActivatedOn = node.InnerText;
            }

            // Tag names are case-sensitive, so both spellings are tried and the capitalized one
            // wins.
            node = readFirstXmlElementWithTagName(root, "Fqdn");
            if (node != null)
            {
                lp.FQDN = node.InnerText;
            }
            else
            {
                node = readFirstXmlElementWithTagName(root, "fqdn");
                if (node != null)
                {
                    lp.FQDN = node.InnerText;
                }
            }

            node = readFirstXmlElementWithTagName(root, "UserId");
            if (node != null)
            {
                lp.UserId = node.InnerText;
            }
            else
            {
                node = readFirstXmlElementWithTagName(root, "userId");
                if (node != null)
                {
                    lp.UserId = node.InnerText;
                }
            }

            return lp;
        }

        /// <summary>
        /// Looks for first occurence of element with specified tag and returns it.
        /// U license fajlu može biti više tagova na različitim hijerarhijskim nivoima sa istim imenom.
        /// Ovo traži prvo pojavljivanje tog taga. Ovo je važno zbog sigurnosnog kontrola.
        /// </summary>
        /// <param name="parent">Node in which to look for elements with specified tag name.</param>
        /// <param name="elementTagName">Tag name of searched element.</param>
        /// <returns></returns>
        private static XmlElement readFirstXmlElementWithTagName(XmlElement parent, string elementTagName)
        {
            if (parent == null)
            {
                return null;
            }
            // Matches descendants at any depth in document order, so nodes[0] is whichever
            // matching element appears first in the text. That is a direct child only when it
            // comes before any nested element of the same name.
            var nodes = parent.GetElementsByTagName(elementTagName);
            if (nodes.Count == 0)
            {
                return null;
            }
            return (XmlElement)nodes[0];
        }

        /// <summary>
        /// Gathers and returns license data such as license status, days left of trial and registered to
        /// </summary>
        /// <returns></returns>
        public static LicenseDataDTO GetLicenseData()
        {
            try
            {
                // The initializer runs in order, so L.Stat runs first and applies any expiry
                // downgrade before the day counts and edition are read; each later L member may
                // call Stat again.
                var globalOptionsService = LicenseManager.globalOptionsService();
                var licenseDataDTO = new LicenseDataDTO()
                {
                    LicenseStatus = L.Stat(),
                    DaysLeftTrial = L.DaysLeftTrial(),
                    RegisteredTo = globalOptionsService.GetOption_String(OptionIDEnum.RegisteredTo).GetAwaiter().GetResult(),
                    DaysLeftSubscription = L.DaysLeftSubscription(),
                    Edition = L.Name,
                    MaxNumberOfTenantUsers = L.MaxNumberOfTenantUsers,
                    EditionEnum = L.E
                };

                // NotResolved never shows up here because Stat reports it as NotValid. A Valid
                // non-trial license leaves Message null.
                switch (licenseDataDTO.LicenseStatus)
                {
                    case LSE.Trial:
                        licenseDataDTO.Message = "Trial version of " + AppConstants.ApplicationName;
                        break;
                    case LSE.Valid:
                        if (L.E == LEE.Trial)
                        {
                            licenseDataDTO.Message = "Trial version of " + AppConstants.ApplicationName;
                        }
                        break;
                    case LSE.NotValid:
                        licenseDataDTO.Message = "You don't have a valid licence.";
                        break;
                    case LSE.TrialExpired:
                        licenseDataDTO.Message = "The trial period has expired.";
                        break;
                    case LSE.Expired:
                        licenseDataDTO.Message = "Your license has expired!";
                        break;
                    default:
                        break;
                }
                return licenseDataDTO;
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "", false);
                // Any exception gives a DTO in which only the status, NotValid, is set.
                return new LicenseDataDTO() { LicenseStatus = LSE.NotValid };
            }
        }
    }
    #endregion ======================================== METHODS ============================================
}

/*
 * Serves the business layer's licence messages and audit management configuration strings, each
 * read by key from the embedded resources through one ResourceManager. The first property access
 * creates that manager and later accesses reuse it. No string is held here: each property calls
 * GetString again, so the text follows the thread's current UI culture at the moment of the call.
 */
using System.Resources;

namespace MivaVex.SecurityManager.Business.Properties
{
    /// <summary>
    /// The strings of the licence checks and the audit management configuration (JSON), looked up
    /// in the embedded Properties.Resources.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Null until ResourceManager is first read; after that it keeps the same instance for the
        /// life of the process.
        /// </summary>
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    // The base name must match the embedded resource's full name, which is the
                    // namespace plus the class name; if none is found, GetString throws
                    // MissingManifestResourceException rather than returning null.
                    resourceMan = new ResourceManager("MivaVex.SecurityManager.Business.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Each property passes its own name as the key; a key missing from the resources yields
        /// null, not an empty string.
        /// </summary>
        internal static string Common_UnexpectedError => ResourceManager.GetString("Common_UnexpectedError");

        internal static string Licensing_ActivationError => ResourceManager.GetString("Licensing_ActivationError");

        internal static string Licensing_ActivationSuccess => ResourceManager.GetString("Licensing_ActivationSuccess");

        internal static string Licensing_ConsultantInvalidComputer => ResourceManager.GetString("Licensing_ConsultantInvalidComputer");

        internal static string Licensing_InvalidComputerMessage => ResourceManager.GetString("Licensing_InvalidComputerMessage");

        internal static string Licensing_LicenseFileHasAnInvalidSignature => ResourceManager.GetString("Licensing_LicenseFileHasAnInvalidSignature");

        internal static string Licensing_LicenseFileIsCorrupted => ResourceManager.GetString("Licensing_LicenseFileIsCorrupted");

        internal static string Licensing_LicenseFileIsInvalid => ResourceManager.GetString("Licensing_LicenseFileIsInvalid");

        internal static string Licensing_RemoteServerUnavailable => ResourceManager.GetString("Licensing_RemoteServerUnavailable");

        internal static string Licensing_TheLicenseOlderThan72H => ResourceManager.GetString("Licensing_TheLicenseOlderThan72H");

        internal static string Licensing_ThisLicenseHasAlreadyExpired => ResourceManager.GetString("Licensing_ThisLicenseHasAlreadyExpired");

        /// <summary>
        /// These five keys hold configuration text rather than messages, and each is returned as
        /// the raw stored string, unparsed.
        /// </summary>
        internal static string ManagementConfigurationHiddenOperations => ResourceManager.GetString("ManagementConfigurationHiddenOperations");

        internal static string ManagementConfigurationOperations => ResourceManager.GetString("ManagementConfigurationOperations");

        internal static string ManagementConfigurationParameters => ResourceManager.GetString("ManagementConfigurationParameters");

        internal static string ManagementConfigurationParametersNew => ResourceManager.GetString("ManagementConfigurationParametersNew");

        internal static string ManagementConfigurationSchemes => ResourceManager.GetString("ManagementConfigurationSchemes");
    }
}

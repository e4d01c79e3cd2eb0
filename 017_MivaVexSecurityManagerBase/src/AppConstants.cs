/*
 * Holds product names, contact strings, configuration key names and a few values read from the
 * application's AppSettings. Most members are expression-bodied and are recomputed on each access.
 * The two boolean flags work differently: each reads its setting once, caches it in a nullable
 * backing field and returns the cached value after that. Members ending in KeyName are only lookup
 * names; this class reads some of them itself, and the rest are plain strings for callers to look
 * up.
 */
using Microsoft.Azure.Cosmos;
using System.Configuration;

namespace MivaVex.SecurityManager.Base
{
    public static class AppConstants
    {
        /// <summary>
        /// Null until the first read of IsSaaSInstallation; after that it holds the parsed setting
        /// for the rest of the process.
        /// </summary>
        private static bool? _isSaaSInstallation;
        public static string CompanyBaseURL => "https://www.vendor.example";
        public static string CompanyName => "MivaVex";
        public static string ContactEmail => "sales@vendor.example";
        public static string SupportMail => "support@vendor.example";
        public static string UsaTollFreeNumber => "Toll Free +1 (555) 010-0100";
        public static string EuNumber => "+44 (0)20 7946-0000";
        public static string UsaNumber => "+1 (555) 010-0200";
        public static string ApplicationOnlyName => "Point";
        /// <summary>
        /// For example, this composes as "MivaVex Point", and ApplicationShortName as
        /// "MivaVexPoint".
        /// </summary>
        public static string ApplicationName => $"{CompanyName} {ApplicationOnlyName}";
        public static string ApplicationShortName => $"{CompanyName}{ApplicationOnlyName}";
        public static string ApplicationURL => $"{CompanyBaseURL}/products/point";

        /// <summary>
        /// Built with nameof, so the config key is exactly "IsSaaSInstallation"; renaming the
        /// property silently changes which AppSettings key is read.
        /// </summary>
        public static string IsSaaSInstallationKeyName => nameof(IsSaaSInstallation);
        public static bool IsSaaSInstallation
        {
            get
            {
                if (!_isSaaSInstallation.HasValue)
                {
                    // A missing key becomes "false". Text that bool.Parse rejects throws
                    // FormatException, and because nothing is cached in that case, the next read
                    // tries again.
                    _isSaaSInstallation = bool.Parse(ConfigurationManager.AppSettings[IsSaaSInstallationKeyName] ?? "false");
                }
                return _isSaaSInstallation.Value; 
            }
        }

        private static bool? _isBeAppService;
        public static string IsBeAppServiceKeyName => nameof(IsBeAppService);
        public static bool IsBeAppService
        {
            get
            {
                if (!_isBeAppService.HasValue)
                {
                    _isBeAppService = bool.Parse(ConfigurationManager.AppSettings[IsBeAppServiceKeyName] ?? "false");
                }
                return _isBeAppService.Value;
            }
        }
        public static string CosmosDbUrlKeyName => "CosmosDbUrl";
        /// <summary>
        /// Not cached: each access reads AppSettings again and yields null when the key is absent.
        /// </summary>
        public static string CosmosDbUrl => ConfigurationManager.AppSettings[CosmosDbUrlKeyName];
        public static string KeyVaultUrlKeyName => "KeyVaultUrl";
        public static string KeyVaultUrl => ConfigurationManager.AppSettings[KeyVaultUrlKeyName];

        /// <summary>
        /// From here on, most members are key names or fixed resource names, not values; this class
        /// does not itself read keys such as PointDatabase or EncryptionKey.
        /// </summary>
        public static string ConnectionStringKeyName => "PointDatabase";
        public static string FeatureUsageDeviceIdKeyName => "FeatureUsageDeviceId";
        public static string ApplicationInsightsInstrumentationKeyName => "APPINSIGHTS_INSTRUMENTATIONKEY";
        public static string ApplicationInsightsInstrumentationKey => ConfigurationManager.AppSettings[ApplicationInsightsInstrumentationKeyName];
        public static string EncryptionKeyName => "EncryptionKey";
        public static string PointLicenseKeyName => "PointLicense";
        public static string AppInfoServiceAppIdKeyName => "AppInfo-ServiceAppId";
        public static string AppInfoClientAppIdKeyName => "AppInfo-ClientAppId";
        public static string AppInfoBootstrapAppIdKeyName => "AppInfo-BootstrapAppId";
        public static string AppInfoSuffixKeyName => "AppInfo-Suffix";
        public static string PointServiceCertificateKeyName => "PointServiceCertificate";
        public static string CosmosDbKeyName => "CosmosDbKey";
        /// <summary>
        /// A literal identifier, not a key name, unlike its neighbours.
        /// </summary>
        public static string CosmosPointDatabaseId => "PointAudit";
        public static string AzureFileStorageConnectionStringKeyName => "AzureFileStorageConnectionString";
        public static string AzureFileStorageShareName => "point-file-share";
        public static string BlobStorageContainerName => "point-blob-storage";

        public static string ExportFolderName => "Export";
        public static string ServiceBusEndpointKeyName => "ServiceBusEndpoint";

        public static string UserAssignedManagedIdentityClientIdKeyName => "AZURE_CLIENT_ID";
        /// <summary>
        /// Read from AppSettings under the AZURE_CLIENT_ID name, not from environment variables.
        /// </summary>
        public static string UserAssignedManagedIdentityClientId => ConfigurationManager.AppSettings[UserAssignedManagedIdentityClientIdKeyName];

        public static int MaxEmailSenderTasks => 4;
    }
}

using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using MivaVex.SecurityManager.Base;
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business
{
    /// <summary>
    /// Properties of the running application: its version, folders and database connection, the
    /// settings read from the host's config file.
    /// </summary>
    public static class AppProperties
    {
        private static bool _dbConnectionsAllowed;

        public static string LocalDbInstanceNameKeyName => "LocalDbInstanceName";
        public static string ApplicationDataFolderKeyName => "ApplicationDataFolder";
        public static string LogFilesDirectoryKeyName => "LogFilesDirectory";
        public static string TeamsApplicationIdentifierKeyName => "TeamsApplicationIdentifier";

        public static Version ApplicationVersion => typeof(AppProperties).Assembly.GetName().Version;

        public static bool IsApplicationLatestVersion { get; set; } = true;

        public static bool IsSaaSInstallation => AppConstants.IsSaaSInstallation;

        public static JsonSerializerSettings DefaultJsonFormater { get; } = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None,
            NullValueHandling = NullValueHandling.Include,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        /// <summary>
        /// The folder the host runs from (bin of the web application or the worker's folder).
        /// </summary>
        public static string HostBinFolder
        {
            get
            {
                string relativeSearchPath = AppDomain.CurrentDomain.RelativeSearchPath;
                return string.IsNullOrEmpty(relativeSearchPath)
                    ? AppDomain.CurrentDomain.BaseDirectory
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativeSearchPath);
            }
        }

        /// <summary>
        /// The folder where the application keeps its data (license, index, local database); the
        /// config file's "ApplicationDataFolder" setting, else the common application data folder.
        /// </summary>
        public static string ApplicationDataFolder
        {
            get
            {
                string folder = ConfigurationManager.AppSettings[ApplicationDataFolderKeyName];
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppConstants.CompanyName, AppConstants.ApplicationOnlyName);
                }
                return folder;
            }
        }

        public static string LogFilesDirectory
        {
            get
            {
                string folder = ConfigurationManager.AppSettings[LogFilesDirectoryKeyName];
                return string.IsNullOrEmpty(folder) ? Path.Combine(ApplicationDataFolder, "Logs") : folder;
            }
        }

        /// <summary>
        /// The database connection string, from the config file's connection string named
        /// AppConstants.ConnectionStringKeyName.
        /// </summary>
        public static string ConnectionString => ConfigurationManager.ConnectionStrings[AppConstants.ConnectionStringKeyName]?.ConnectionString;

        public static string DatabaseName
        {
            get
            {
                string connectionString = ConnectionString;
                if (string.IsNullOrEmpty(connectionString))
                {
                    return AppConstants.ApplicationShortName;
                }
                var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
                return string.IsNullOrEmpty(builder.InitialCatalog) ? AppConstants.ApplicationShortName : builder.InitialCatalog;
            }
        }

        public static string LocalDbInstanceName => ConfigurationManager.AppSettings[LocalDbInstanceNameKeyName] ?? "MSSQLLocalDB";

        public static string LocalDbDatabaseFilePath => Path.Combine(ApplicationDataFolder, "Db", DatabaseName + ".mdf");

        public static string DatabaseVersion => Business.Database.SupportedDbVersionHelper.RequiredDatabaseVersion.ToString();

        public static string TeamsApplicationIdentifier => ConfigurationManager.AppSettings[TeamsApplicationIdentifierKeyName];

        /// <summary>
        /// The user agent that the product's own requests carry, so that its own visits are told
        /// apart from users' visits in the audit log.
        /// </summary>
        public static string InternetFacingUserAgent => $"{AppConstants.ApplicationShortName}/{ApplicationVersion}";

        /// <summary>
        /// A connection string is configured and the database was found ready (AllowDbConnections).
        /// </summary>
        public static bool IsDbConfigured()
        {
            return _dbConnectionsAllowed && !string.IsNullOrEmpty(ConnectionString);
        }

        public static void AllowDbConnections()
        {
            _dbConnectionsAllowed = true;
        }
    }
}

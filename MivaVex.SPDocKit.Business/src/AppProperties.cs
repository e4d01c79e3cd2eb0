using System;
using System.IO;
using MivaVex.SPCommon;
using MivaVex.SPCommon.DataLayer;
using MivaVex.SPDocKit.Business.Enums;
using MivaVex.SPDocKit.Business.Settings;
using Microsoft.Win32;

namespace MivaVex.SPDocKit.Business
{
    public static class AppProperties
    {
        private static readonly string[] _sharePointVersions = { "16.0", "15.0", "14.0" };

        public static string ApplicationName
        {
            get { return "SPDocKit"; }
        }

        public static string ApplicationNameAbbreviated
        {
            get { return "SPDocKit"; }
        }

        public static string WebBaseURL
        {
            get { return "https://product.example"; }
        }

        /// <summary>
        /// The name the service is installed under, which the service control manager finds it by.
        /// </summary>
        public static string SnapshotServiceNameAbbreviated
        {
            get { return ApplicationNameAbbreviated + " Service"; }
        }

        public static string SnapshotServiceName
        {
            get { return SnapshotServiceNameAbbreviated; }
        }

        /// <summary>
        /// The folder the settings, the licence and the snapshots are kept in, shared by the
        /// service and the collector.
        /// </summary>
        public static string ApplicationDataFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationName); }
        }

        public static ApplicationExecutionContextEnum ExecutionContext { get; private set; }

        public static void SetServiceExecution(ApplicationExecutionContextEnum executionContext)
        {
            ExecutionContext = executionContext;
        }

        /// <summary>
        /// True when the settings name the SQL Server and the database.
        /// </summary>
        public static bool DatabaseConfigured
        {
            get
            {
                var info = DatabaseSettings.Instance.ActiveConnectionInfo;
                return !string.IsNullOrEmpty(info.SQLServer) && !string.IsNullOrEmpty(info.Database);
            }
        }

        /// <summary>
        /// The schema version of the application database, or null when it cannot be reached.
        /// </summary>
        public static string DatabaseVersion
        {
            get
            {
                if (!ApplicationProperties.IsDbConfiguredAndAvailable())
                {
                    return null;
                }

                string version = null;
                DatabaseManagerBase.ExecuteCommand(30, "SELECT TOP 1 [Version] FROM [dbo].[DatabaseVersion]", sqlManager =>
                {
                    version = sqlManager.Create().ExecuteScalar() as string;
                });
                return version;
            }
        }

        /// <summary>
        /// True when SharePoint Server is installed on this machine.
        /// </summary>
        public static bool SharePointInstalledOnServer
        {
            get
            {
                foreach (string version in _sharePointVersions)
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\" + version))
                    {
                        if (key != null && string.Equals(key.GetValue("SharePoint") as string, "Installed", StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}

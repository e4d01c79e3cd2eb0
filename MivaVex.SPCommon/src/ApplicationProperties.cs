using System;
using System.Configuration;
using System.Data.SqlClient;
using MivaVex.SPCommon.DataLayer;
using MivaVex.SPCommon.License;

namespace MivaVex.SPCommon
{
    public static class ApplicationProperties
    {
        private static IDatabaseConfigCheck _databaseConfigCheck;
        private static int _farmDbID = -1;

        public static string ApplicationName { get; private set; }

        public static string WebBaseURL { get; private set; }

        public static void RegisterDatabaseConfigChecks(IDatabaseConfigCheck databaseConfigCheck)
        {
            _databaseConfigCheck = databaseConfigCheck;
        }

        public static void RegisterApplicationDetails(string applicationName, string webBaseUrl)
        {
            ApplicationName = applicationName;
            WebBaseURL = webBaseUrl;
        }

        /// <summary>
        /// The ID a workstation installation is registered under (appSettings
        /// "SPDocKitWorkstationID"); null on a server installation.
        /// </summary>
        public static string WorkstationID
        {
            get
            {
                string id = ConfigurationManager.AppSettings["SPDocKitWorkstationID"];
                return string.IsNullOrEmpty(id) ? null : id;
            }
        }

        public static bool IsSPDocKitClient
        {
            get { return WorkstationID != null; }
        }

        /// <summary>
        /// The ID of this server's farm in the application database, or -1 while the farm or the
        /// database cannot be reached. Once found it is kept.
        /// </summary>
        public static int FarmDbID
        {
            get
            {
                if (_farmDbID != -1 || !IsDbConfiguredAndAvailable())
                {
                    return _farmDbID;
                }

                OperationsCommon operations = SharepointOperationsResolver.GetOperations();
                if (operations.FarmId == Guid.Empty)
                {
                    return -1;
                }

                DatabaseManagerBase.ExecuteCommand(30, "SELECT [ID] FROM [dbo].[Farms] WHERE [FarmID] = @FarmID", sqlManager =>
                {
                    var command = sqlManager.Create();
                    command.Parameters.AddWithValue("@FarmID", operations.FarmId);
                    object id = command.ExecuteScalar();
                    if (id != null && id != DBNull.Value)
                    {
                        _farmDbID = Convert.ToInt32(id);
                    }
                });
                return _farmDbID;
            }
        }

        /// <summary>
        /// True when a database is configured and a connection to it opens.
        /// </summary>
        public static bool IsDbConfiguredAndAvailable()
        {
            if (_databaseConfigCheck == null || !_databaseConfigCheck.IsDatabaseConfigured())
            {
                return false;
            }

            try
            {
                using (var connection = new SqlConnection(DatabaseConnectionStringProviderContainer.Instance.ConnectionString))
                {
                    connection.Open();
                }
                return true;
            }
            catch (SqlException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Records the current licence status on this farm's row. A database without a version has
        /// no schema yet, and a farm without a row has nothing to record it on.
        /// </summary>
        public static void EnsureDbFarmLicenseStatus(string databaseVersion)
        {
            if (string.IsNullOrEmpty(databaseVersion) || FarmDbID == -1)
            {
                return;
            }

            DatabaseManagerBase.ExecuteCommand(30, "UPDATE [dbo].[Farms] SET [LicenseStatus] = @LicenseStatus WHERE ID = @FarmID", sqlManager =>
            {
                var command = sqlManager.Create();
                command.Parameters.AddWithValue("@LicenseStatus", (int)L.Stat());
                command.Parameters.AddWithValue("@FarmID", FarmDbID);
                command.ExecuteNonQuery();
            });
        }
    }
}

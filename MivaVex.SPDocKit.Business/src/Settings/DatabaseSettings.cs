/*
 * Supplies the database connection from the DatabaseServer and DatabaseName settings through one
 * shared instance.
 */
using MivaVex.SPCommon;
using MivaVex.SPCommon.DatabaseDeployment;

namespace MivaVex.SPDocKit.Business.Settings
{
    /// <summary>
    /// The application database the settings name (DatabaseServer, DatabaseName).
    /// </summary>
    public class DatabaseSettings : IDatabaseConnectionStringProvider
    {
        private static readonly DatabaseSettings _instance = new DatabaseSettings();

        public static DatabaseSettings Instance
        {
            get { return _instance; }
        }

        public DatabaseConnectionInfo ActiveConnectionInfo
        {
            get
            {
                // A new connection info is built on every read, so a settings Refresh takes effect
                // on the next connection string.
                return new DatabaseConnectionInfo
                {
                    SQLServer = AppSettingsManager.DatabaseServer,
                    Database = AppSettingsManager.DatabaseName
                };
            }
        }

        public string GetConnectionString()
        {
            return ActiveConnectionInfo.GetConnectionString();
        }
    }
}

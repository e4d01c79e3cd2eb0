using System.Data.SqlClient;

namespace MivaVex.SPCommon.DatabaseDeployment
{
    /// <summary>
    /// The SQL Server and database the application database lives in; reached with the process
    /// user's Windows credentials.
    /// </summary>
    public class DatabaseConnectionInfo
    {
        public string SQLServer { get; set; }

        public string Database { get; set; }

        public string GetConnectionString()
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = SQLServer,
                InitialCatalog = Database,
                IntegratedSecurity = true
            };
            return builder.ConnectionString;
        }
    }
}

using System;
using System.Data.SqlClient;

namespace MivaVex.SPCommon.DataLayer
{
    public static class DatabaseManagerBase
    {
        /// <summary>
        /// Opens a connection to the application database and hands the work a maker of commands
        /// with the given text and timeout (in seconds).
        /// </summary>
        public static void ExecuteCommand(int commandTimeout, string commandText, Action<SqlManager> work)
        {
            using (var connection = new SqlConnection(DatabaseConnectionStringProviderContainer.Instance.ConnectionString))
            {
                connection.Open();
                work(new SqlManager(connection, null, commandText, commandTimeout));
            }
        }
    }
}

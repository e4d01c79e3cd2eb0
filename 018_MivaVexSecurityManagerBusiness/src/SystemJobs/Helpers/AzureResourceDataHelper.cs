/*
 * Reads hosting details for reporting. Two values come straight from environment variables and are
 * null when a variable is unset. The third is the current database's service objective, read with
 * a SQL query.
 */
using Dapper;
using MivaVex.SecurityManager.Base.Utilities;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.SystemJobs.Helpers
{
    public static class AzureResourceDataHelper
    {
        public static string GetWebSiteSku()
        {
            return Environment.GetEnvironmentVariable("WEBSITE_SKU");
        }

        public static string GetNumberOfProcessors()
        {
            return Environment.GetEnvironmentVariable("NUMBER_OF_PROCESSORS");
        }

        public static async Task<string> GetSQLEdition()
        {
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                string query = "SELECT service_objective FROM sys.database_service_objectives";

                // QueryFirstAsync throws if the view returns no rows, and the using block disposes
                // the connection only after the awaited query has finished.
                var result = await SqlUtilities.OpenWithRetryAsync(connection, async conn =>
                    await conn.QueryFirstAsync<string>(new CommandDefinition(
                        query,
                        commandType: CommandType.Text)
                    )
                );
                return result;
            }
        }
    }
}

/*
 * Runs SQL text against a connection string in three ways: one scalar query, one whole command
 * sent as is, or a script split into statements. Each method opens its own connection
 * synchronously and runs its commands asynchronously. The two non-query methods log the failing
 * command text, rethrow, and close the connection in finally, so they return true only when
 * nothing failed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Database
{
    public static class DbScriptsExecutor
    {
        /// <summary>
        /// Returns null when the query returns no rows.
        /// </summary>
        public static async Task<string> ExecuteSqlScriptScalar(string sqlConnectionString, string sqlScript, int commandTimeout = 1000)
        {
            using (var sqlConnection = new SqlConnection(sqlConnectionString))
            {
                sqlConnection.Open();

                using (var sqlCommand = sqlConnection.CreateCommand())
                {
                    sqlCommand.CommandType = CommandType.Text;
                    sqlCommand.CommandText = sqlScript;
                    sqlCommand.CommandTimeout = commandTimeout;

                    // Returns the first column of the first row. A database NULL comes back as
                    // DBNull, whose ToString gives an empty string rather than null.
                    var result = await sqlCommand.ExecuteScalarAsync();
                    return result?.ToString();
                }
            }
        }

        /// <summary>
        /// Sends the whole text as one batch with no GO splitting, so GO lines here reach the
        /// server unchanged.
        /// </summary>
        public static async Task<bool> ExecuteSqlScriptDirect(string sqlConnectionString, string sqlCommand, int commandTimeout = 1000)
        {
            SqlConnection dbConnection = null;

            try
            {
                dbConnection = new SqlConnection(sqlConnectionString);
                dbConnection.Open();

                using (var dbCommand = new SqlCommand())
                {
                    dbCommand.Connection = dbConnection;

                    dbCommand.CommandText = sqlCommand;
                    dbCommand.CommandTimeout = commandTimeout;

                    await dbCommand.ExecuteNonQueryAsync();
                }
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(sqlCommand))
                {
                    LogManager.WriteException(ex, "Error occurred while running the following sql command:\n" + sqlCommand);
                }

                throw;
            }
            finally
            {
                dbConnection?.Close();
            }

            return true;
        }

        public static async Task<bool> ExecuteSqlScript(string sqlConnectionString, string sqlScript, int commandTimeout = 1000)
        {
            var regex = @"\r\nGO\r\n";
            // Splits on CRLF GO CRLF and on semicolons, after masking what must not split.
            // Existing "~" becomes "||||", and ";" plus whitespace before uppercase WITH becomes
            // "||WITH||". ";--DONT_TOUCH_ME" becomes "||#59||", which drops the marker text. For
            // example, "SELECT 1; WITH c AS (SELECT 2) SELECT * FROM c\r\nGO\r\nDELETE T;" yields
            // the pieces "SELECT 1||WITH||c AS ...", "DELETE T" and "".
            var statements = Regex.Replace(Regex.Replace(sqlScript.Replace("~", "||||"), regex, "~"), @";\s*WITH", "||WITH||").Replace(";--DONT_TOUCH_ME", "||#59||").Replace(";", "~")
                .Split(new[] { '~' });
            string sqlCommand = null;
            SqlConnection dbConnection = null;

            try
            {
                dbConnection = new SqlConnection(sqlConnectionString);
                dbConnection.Open();

                using (var dbCommand = new SqlCommand())
                {
                    dbCommand.Connection = dbConnection;

                    foreach (var stmt in statements)
                    {
                        sqlCommand = stmt.Trim();
                        // Restores the masks in the reverse roles: "; WITH", a literal "~" and a
                        // single ";". Empty pieces such as trailing ones are skipped.
                        sqlCommand = sqlCommand.Replace("||WITH||", "; WITH");
                        sqlCommand = sqlCommand.Replace("||||", "~");
                        sqlCommand = sqlCommand.Replace("||#59||", ";");
                        
                        if (!string.IsNullOrEmpty(sqlCommand))
                        {
                            dbCommand.CommandText = sqlCommand;
                            // Every statement runs with timeout 0, which in SqlClient means no
                            // limit. Statements run in order with no transaction, so those before
                            // a failure stay applied.
                            dbCommand.CommandTimeout = 0;
                            await dbCommand.ExecuteNonQueryAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // sqlCommand holds the statement that failed; it is still null if opening the
                // connection failed, so nothing is logged then.
                if (!string.IsNullOrEmpty(sqlCommand))
                {
                    LogManager.WriteException(ex, "Error occurred while running the following sql command:\n" + sqlCommand);
                }
                
                throw;
            }
            finally
            {
                dbConnection?.Close();
            }

            return true;
        }
    }
}

/*
 * Helpers around SQL Server connections: a classifier that decides which exceptions are transient,
 * two static Polly retry policies built on it, and extension methods that open a connection, or
 * open it and run work, under those policies. BatchInsert feeds a list to a caller-supplied insert
 * in chunks under the same async retry. The remaining members create a connection from the shared
 * DefaultConnectionString, read a database's size through sp_spaceused and recognize system
 * database names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Polly;
using Polly.Retry;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public static class SqlUtilities
    {
        /// <summary>
        /// Static and writable; it must be set before PointSqlConnection is called.
        /// </summary>
        public static string DefaultConnectionString;
        /// <summary>
        /// Stored lowercase; IsSystemDatabase lowercases its input before the lookup.
        /// </summary>
        private static ReadOnlyCollection<string> _systemDatabaseNames = new ReadOnlyCollection<string>(new List<string> { "master", "model", "msdb", "tempdb" });
        /// <summary>
        /// Counts retries after the first attempt, so a call runs at most five times.
        /// </summary>
        private const int SqlRetryCount = 4;

        /// <summary>
        /// Returns true when any error in a SqlException has one of the numbers below, checking
        /// every error in turn, or when the exception is a TimeoutException; anything else is not
        /// retried.
        /// </summary>
        public static bool ShouldRetryOnException(Exception ex)
        {
            SqlException sqlException;
            if ((sqlException = ex as SqlException) != null)
            {
                foreach (SqlError err in sqlException.Errors)
                {
                    switch (err.Number)
                    {
                        // Demand based throttling
                        case 10928:
                        case 10929:
                        // Locking
                        case 1205:
                        // Transient Faults
                        case 40613: // Database XXXX on server YYYY is currently unavailable.
                        case 40501: // The service is currently busy. Retry the request after 10 seconds
                        case 64: // A connection was successfully established with the server, but then an error occurred during the login process
                        case 20: // A transport-level error has occurred when sending the request to the server
                        case 121: // temporary ip congestion
                        case 233:
                        // connection errors. Connections to sql have dropped from the web app
                        // when you shut it down and restart it
                        case 10053:
                        case 10054:
                        case 10060:
                        // sql azure specific errors
                        case 40197: // The service has encountered an error processing your request. Please try again.
                        //Duplicate Database
                        case 3910:
                        //Drop database issue
                        case 41839:
                        //delete/update requests time out
                        case 49918:
                        case 49919:
                        case 49920:
                        // Client Side timeout 
                        case 41305:
                        case 41301:
                        case 41325:
                        case 41302:
                            return true;
                        default:
                            // No match for this error; the loop moves on to the next one.
                            break;
                    }
                }
                return false;
            }
            else if (ex is TimeoutException)
            {
                return true;
            }
            return false;
        }

        public static SqlConnection PointSqlConnection()
        {
            // Returns an unopened connection that the caller owns and must dispose.
            var conn = new SqlConnection(DefaultConnectionString);
            
            return conn;
        }

        /// <summary>
        /// Returns the size in whole megabytes, or 0 when the query fails; errors are logged, not
        /// thrown.
        /// </summary>
        public static long GetSqlDatabaseSizeInMB(string connectionString)
        {
            long size = 0;
            string sql = "sp_spaceused";
            CommandType commandType = CommandType.StoredProcedure;
            var sqlConnection = new SqlConnection(connectionString);
            try
            {
                sqlConnection.Open();
                var command = new SqlCommand(sql, sqlConnection);
                command.CommandType = commandType;
                var reader = command.ExecuteReader();

                while (reader.Read())
                {
                    string sizeStr = reader["database_size"].ToString();
                    // Only the text before the first space is parsed, e.g. "123.45 MB" gives
                    // 123.45, floored to 123.
                    sizeStr = sizeStr.Split(' ')[0];
                    double tempSize;
                    if (double.TryParse(sizeStr, NumberStyles.Any, CultureInfo.InvariantCulture, out tempSize))
                    {
                        size = (long)Math.Floor(tempSize);
                    }
                }
            }
            catch (Exception e)
            {
                LogManager.WriteException(e);
            }
            finally
            {
                if (sqlConnection.State != ConnectionState.Closed)
                {
                    sqlConnection.Close();
                }
            }
            return size;
        }

        public static bool IsSystemDatabase(string name)
        {
            // Case-insensitive match, e.g. "MASTER" is a system database; a null name throws.
            return _systemDatabaseNames.Contains(name.ToLower());
        }

        
        /// <summary>
        /// Both policies retry only exceptions ShouldRetryOnException accepts; any other exception
        /// reaches the caller on the first failure.
        /// </summary>
        private static readonly Policy _sqlRetryPolicy = Policy.Handle<Exception>(ShouldRetryOnException).WaitAndRetry(SqlRetryCount, exponentialBackoff);
        private static readonly AsyncRetryPolicy _sqlRetryAsyncPolicy = Policy.Handle<Exception>(ShouldRetryOnException).WaitAndRetryAsync(SqlRetryCount, exponentialBackoff);
        /// <summary>
        /// Polly passes the retry number starting at 1, so waits are 2, 4, 8 and 16 seconds, 30
        /// seconds in all.
        /// </summary>
        private static TimeSpan exponentialBackoff(int attempt) => TimeSpan.FromSeconds(Math.Pow(2, attempt));

        public static SqlConnection OpenWithRetry(this SqlConnection conn)
        {
            // An already open connection is returned without another Open call.
            _sqlRetryPolicy.Execute(() =>
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();
            });

            return conn;
        }
        public static async Task<SqlConnection> OpenWithRetryAsync(this SqlConnection conn)
        {
            await _sqlRetryAsyncPolicy.ExecuteAsync(async () =>
            {
                if (conn.State != ConnectionState.Open)
                    await conn.OpenAsync();
            });

            return conn;
        }

        public static TResult OpenWithRetry<TResult>(this SqlConnection conn, Func<SqlConnection, TResult> process)
        {
            // The work runs inside the retried block, so a transient failure in process runs it
            // again on the same connection; process must tolerate being repeated.
            return _sqlRetryPolicy.Execute(() =>
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                var result = process.Invoke(conn);
                return result;
            });           
        }
        public static Task<TResult> OpenWithRetryAsync<TResult>(this SqlConnection conn, Func<SqlConnection, Task<TResult>> process)
        {
            return _sqlRetryAsyncPolicy.ExecuteAsync(async () =>
            {
                if (conn.State != ConnectionState.Open)
                    await conn.OpenAsync().ConfigureAwait(false);

                var result = await process.Invoke(conn).ConfigureAwait(false);
                return result;
            });
        }

        /// <summary>
        /// Sends entries in chunks of 1000 to singleBatchInsert, e.g. 2500 entries make calls for
        /// 0-999, 1000-1999 and 2000-2499; an empty list makes none.
        /// </summary>
        public static Task BatchInsert<TResult>(this SqlConnection conn, 
            List<TResult> entries, 
            Func<SqlConnection, IEnumerable<TResult>, Task> singleBatchInsert)
        {
            return _sqlRetryAsyncPolicy.ExecuteAsync(async () =>
            {
                if (conn.State != ConnectionState.Open)
                    conn.Open();

                // startIndex is reset inside the retried block, so a retry starts again from the
                // first chunk and resends chunks already inserted; singleBatchInsert must tolerate
                // that.
                int startIndex = 0;
                int batchSize = 1000;
                while (startIndex < entries.Count)
                {
                    var batch = entries.Skip(startIndex).Take(batchSize);
                    await singleBatchInsert.Invoke(conn, batch);
                    startIndex += batchSize;
                }
            });
        }
    }
}

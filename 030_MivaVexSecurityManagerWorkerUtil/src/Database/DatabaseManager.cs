/*
 * Runs SQL work against one process-wide connection string, with retries. Callers set the string
 * once, then pass an action to ExecuteCommand. ExecuteCommand opens a fresh SqlConnection on each
 * attempt and wraps it in a SqlCmdManager that the action creates commands from. On SqlException
 * it retries up to five times, with growing connection and command timeouts. BatchInsert slices a
 * list and runs each slice through ExecuteCommand, and CustomSqlException adds procedure and line
 * details to SQL error messages.
 */
using MivaVex.SecurityManager.WorkerUtils.Database.Exception;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.WorkerUtils.Database
{
    /// <summary>
    /// Responsible for generic database connectivity
    /// </summary>
    public static class DatabaseManager
    {
        /// <summary>
        /// Shared by all callers; it must be set through SetConnectionString before any command
        /// runs, or ensureConnectionString throws ArgumentException.
        /// </summary>
        private static string ConnectionString { get; set; }

        private static int DefaultConnectionTimeout { get; set; } = 15;

        /// <summary>
        /// In seconds; BatchInsert uses it as the base command timeout, as do callers that pass it
        /// to ExecuteCommand.
        /// </summary>
        public static int DefaultCommandTimeout { get; private set; } = 300;

        public static int DeadlockErrorNumber = 1205;

        public static void SetConnectionString(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Executes the specified command with custom settings
        /// </summary>
        /// <param name="timeout">Specifies how long will the command wait before cancellation (in seconds)</param>
        /// <param name="command">The text to be executed</param>
        /// <param name="action">Action, to which command will be passed to</param>
        public static void ExecuteCommand(int timeout, string command, Action<SqlCmdManager> action)
        {
            ensureConnectionString();

            ExceptionDispatchInfo exception = null;

            int retryInSeconds = 10;
            int numOfExecuteRetries = 5;

            // Each attempt re-runs the whole action on a new connection, so the action must be
            // safe to repeat, and any state it set during a failed attempt is not reset.
            for (var numOfRetries = 1; numOfRetries <= numOfExecuteRetries; numOfRetries++)
            {
                try
                {
                    // With timeout 300, attempts 1 to 5 use connection timeouts of 15, 20, 25, 30
                    // and 35 seconds and command timeouts of 300, 320, 340, 360 and 380.
                    int connectionTimeout = DefaultConnectionTimeout + (numOfRetries - 1) * 5;
                    int executionTimeout = timeout + (numOfRetries - 1) * 20;

                    using (var connection = new SqlConnection(getConnectionStringWithCustomTimeout(connectionTimeout)))
                    {
                        connection.Open();
                        using (var sqlCmdManager = new SqlCmdManager(command, connection, executionTimeout))
                        {
                            try
                            {
                                action(sqlCmdManager);
                            }
                            catch (ThreadAbortException)
                            {
                                // Cancels the running command when the thread is aborted; the
                                // runtime re-raises ThreadAbortException at the end of this catch.
                                sqlCmdManager.Cancel();
                            }
                        }
                    }
                }
                catch (SqlException ex)
                {
                    // Kept so that a failure on the fifth attempt, whatever kind of SqlException
                    // it is, is rethrown after the loop as a CustomSqlException.
                    exception = ExceptionDispatchInfo.Capture(new CustomSqlException(ex));

                    if (numOfRetries == numOfExecuteRetries)
                    {
                        break;
                    }
                    else if (ex.Number == DeadlockErrorNumber)
                    {
                        LogManager.WriteException(ex, $"Transaction was deadlocked. Retries remaining {numOfExecuteRetries - numOfRetries}.", false);
                        // Waits a random time below 20000 + attempt × 5000 ms (under 25 s after
                        // attempt 1, under 40 s after attempt 4), spreading out the retries of
                        // competing transactions.
                        Thread.Sleep(RandomThreadSafeGenerator.Next(20000 + numOfRetries * 5000));
                        continue;
                    }
                    else if (SqlUtilities.ShouldRetryOnException(ex))
                    {
                        // Waits grow by 1.5 each time, and Convert rounds halves to even, so they
                        // run 10, 15, 22 and 33 seconds before attempts 2 to 5; deadlock retries
                        // do not advance this value.
                        Thread.Sleep(1000 * retryInSeconds);
                        retryInSeconds = Convert.ToInt32(retryInSeconds * 1.5);
                        continue;
                    }
                    else
                    {
                        // An error that is neither a deadlock nor retryable ends the call at once,
                        // with no further attempts.
                        throw new CustomSqlException(ex);
                    }
                }

                return;
            }

            if (exception != null)
            {
                exception.Throw();
            }
        }
        private static void ensureConnectionString()
        {
            if (string.IsNullOrEmpty(ConnectionString))
            {
                throw new ArgumentException("Connection string is not set");
            }
        }
        /// <summary>
        /// Sets the case-insensitive Connection Timeout key to the given value. With 20,
        /// "Database=db" becomes "Database=db;Connection Timeout=20", and "Connection
        /// Timeout=30;Database=db" becomes "Connection Timeout=20;Database=db".
        /// </summary>
        private static string getConnectionStringWithCustomTimeout(int timeout)
        {
            ensureConnectionString();

            var connectionString = ConnectionString;

            if (connectionString.IndexOf("Connection Timeout", StringComparison.OrdinalIgnoreCase) == -1)
            {
                if (!connectionString.EndsWith(";"))
                {
                    connectionString += ";";
                }

                return string.Format("{0}Connection Timeout={1}", connectionString, timeout);
            }
            else //custom connection timeout set in connectionstring is ignored and replaced by our value
            {
                int currentTimeoutIndex = connectionString.IndexOf("Connection Timeout", StringComparison.OrdinalIgnoreCase);

                // Steps past the '=' that follows the key; the value runs to the next ';' or to
                // the end of the string.
                currentTimeoutIndex = connectionString.IndexOf("=", currentTimeoutIndex, StringComparison.OrdinalIgnoreCase) + 1;

                var endOfCurrentTimeout = connectionString.IndexOf(";", currentTimeoutIndex, StringComparison.OrdinalIgnoreCase);

                if (endOfCurrentTimeout == -1)
                {
                    endOfCurrentTimeout = connectionString.Length;
                }

                connectionString = connectionString.Remove(currentTimeoutIndex, endOfCurrentTimeout - currentTimeoutIndex);

                connectionString = connectionString.Insert(currentTimeoutIndex, timeout.ToString());

                return connectionString;
            }
        }
        public static void BatchInsert<T>(int batchSize, List<T> entries, string command, Action<SqlCmdManager, List<T>> sqlCmdManagerAction)
        {
            // Each slice gets its own ExecuteCommand call and connection. With 25 entries and
            // batchSize 10, the slices are 0-9, 10-19 and 20-24. A slice that throws stops the
            // loop after the earlier slices have already run.
            for (var currentIndex = 0; currentIndex < entries.Count; currentIndex += batchSize)
            {
                var batch = entries.Skip(currentIndex).Take(batchSize).ToList();

                DatabaseManager.ExecuteCommand(DefaultCommandTimeout, command, (sqlCmdManager) =>
                {
                    sqlCmdManagerAction.Invoke(sqlCmdManager, batch);
                });
            }
        }

        public static void SetCommandTimeout(int defaultCommandTimeout)
        {
            DefaultCommandTimeout = defaultCommandTimeout;
        }

        /// <summary>
        ///SqlDataReader's Depth continues to return non-zero value even after we finish reading.
        /// Thus, we need to call NextResult until it returns false which signifies that there are no new
        /// result sets to be returned from the reader.
        /// </summary>
        /// <param name="reader"></param>
        public static void CheckSqlReaderForRemainingErrors(SqlDataReader reader)
        {
            while (reader.NextResult()) { }
        }

    }

    /// <summary>
    /// Wraps a SqlException so that Message lists procedure and line details; the base message is
    /// null, so only the override supplies text.
    /// </summary>
    public class CustomSqlException : System.Exception
    {
        private readonly SqlException _innerSqlException;

        public CustomSqlException(SqlException innerException)
            : base(null, innerException)
        {
            _innerSqlException = innerException;
        }

        public override string Message
        {
            get
            {
                var message = new StringBuilder(_innerSqlException.Message);

                if (_innerSqlException.Errors.Count > 1)
                {
                    foreach (SqlError error in _innerSqlException.Errors)
                    {
                        message.Append(string.Format("\r\n{0}Line {1}: {2}", string.IsNullOrEmpty(error.Procedure) ? "" : "Procedure " + error.Procedure + ", ", error.LineNumber, error.Message));
                    }
                }
                else
                {
                    message.Append(string.Format("\r\n{0}Line {1}", string.IsNullOrEmpty(_innerSqlException.Errors[0].Procedure) ? "" : "Procedure " + _innerSqlException.Errors[0].Procedure + ", ", _innerSqlException.Errors[0].LineNumber));
                }

                return message.ToString();
            }
        }
    }
}

/*
 * Registers one Entity Framework interceptor for the whole process and lets it act only in the
 * async flow that called Begin. In that flow it pretends connections open and close, and answers
 * each reader command from a DataTable while recording the command's SQL and parameter values.
 * Current is an AsyncLocal, so parallel tests that never call Begin keep using the real provider.
 * Each Begin gets a fresh instance whose Queries the test reads and whose Answer it may set.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Security.Tests.PointInfrastructure
{
    // Stands in for SQL Server in this test's own flow only: the connection counts as open and each
    // query's SQL and parameter values are kept, answered by one row holding Answer (no row while it is null).
    internal class NoServer : DbCommandInterceptor, IDbConnectionInterceptor
    {
        /// <summary>
        /// The instance registered with DbInterception is never the one Begin returns; every hook
        /// reaches the per-flow state through this field.
        /// </summary>
        private static readonly AsyncLocal<NoServer> Current = new AsyncLocal<NoServer>();
        public readonly List<(string Sql, object[] Values)> Queries = new List<(string, object[])>();
        public object Answer = 4;

        /// <summary>
        /// Runs on the type's first use, normally the first Begin, so the interceptor is registered
        /// once per process before that test queries.
        /// </summary>
        static NoServer() => DbInterception.Add(new NoServer());

        /// <summary>
        /// Replaces any earlier instance for this flow, so each test starts with empty Queries and
        /// an Answer of 4.
        /// </summary>
        public static NoServer Begin() => Current.Value = new NoServer();

        public override void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> context)
        {
            // Outside a Begin flow, the command runs normally.
            if (Current.Value == null) return;
            Current.Value.Queries.Add((command.CommandText, command.Parameters.Cast<DbParameter>().Select(p => p.Value).ToArray()));
            var table = new DataTable();
            if (Current.Value.Answer != null)
            {
                // The column type follows the Answer's runtime type, for example an int 4 for a
                // count or a bool true for an existence check.
                table.Columns.Add("A1", Current.Value.Answer.GetType());
                table.Rows.Add(Current.Value.Answer);
            }
            // Setting Result makes EF skip executing the command and read this table instead; with
            // a null Answer, the reader has no columns and no rows.
            context.Result = table.CreateDataReader();
        }

        public void Opening(DbConnection connection, DbConnectionInterceptionContext context) => pretend(connection, context, ConnectionState.Closed, ConnectionState.Open);
        public void Closing(DbConnection connection, DbConnectionInterceptionContext context) => pretend(connection, context, ConnectionState.Open, ConnectionState.Closed);
        /// <summary>
        /// Reports the pretended state, so EF sees Open after Opening even though the real
        /// connection never opened.
        /// </summary>
        public void StateGetting(DbConnection connection, DbConnectionInterceptionContext<ConnectionState> context) { if (Current.Value != null) context.Result = Current.Value._state; }

        /// <summary>
        /// Starts Closed; only the Current instance's copy is ever read or written.
        /// </summary>
        private ConnectionState _state = ConnectionState.Closed;

        // Entity Framework follows the connection through its StateChange event.
        private static void pretend(DbConnection connection, DbConnectionInterceptionContext context, ConnectionState from, ConnectionState to)
        {
            if (Current.Value == null) return;
            // Suppressing execution stops the real Open or Close from running, so no server is
            // contacted.
            context.SuppressExecution();
            Current.Value._state = to;
            // OnStateChange is not public on DbConnection, so it is invoked through reflection to
            // raise StateChange with the from and to states.
            typeof(DbConnection).GetMethod("OnStateChange", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(connection, new object[] { new StateChangeEventArgs(from, to) });
        }
        /// <summary>
        /// The remaining IDbConnectionInterceptor members do nothing; the interface requires them.
        /// </summary>
        public void BeganTransaction(DbConnection c, BeginTransactionInterceptionContext i) { }
        public void BeginningTransaction(DbConnection c, BeginTransactionInterceptionContext i) { }
        public void Closed(DbConnection c, DbConnectionInterceptionContext i) { }
        public void ConnectionStringGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
        public void ConnectionStringGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
        public void ConnectionStringSet(DbConnection c, DbConnectionPropertyInterceptionContext<string> i) { }
        public void ConnectionStringSetting(DbConnection c, DbConnectionPropertyInterceptionContext<string> i) { }
        public void ConnectionTimeoutGetting(DbConnection c, DbConnectionInterceptionContext<int> i) { }
        public void ConnectionTimeoutGot(DbConnection c, DbConnectionInterceptionContext<int> i) { }
        public void DataSourceGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
        public void DataSourceGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
        public void DatabaseGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
        public void DatabaseGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
        public void Disposed(DbConnection c, DbConnectionInterceptionContext i) { }
        public void Disposing(DbConnection c, DbConnectionInterceptionContext i) { }
        public void EnlistedTransaction(DbConnection c, EnlistTransactionInterceptionContext i) { }
        public void EnlistingTransaction(DbConnection c, EnlistTransactionInterceptionContext i) { }
        public void Opened(DbConnection c, DbConnectionInterceptionContext i) { }
        public void ServerVersionGetting(DbConnection c, DbConnectionInterceptionContext<string> i) { }
        public void ServerVersionGot(DbConnection c, DbConnectionInterceptionContext<string> i) { }
        public void StateGot(DbConnection c, DbConnectionInterceptionContext<ConnectionState> i) { }
    }
}

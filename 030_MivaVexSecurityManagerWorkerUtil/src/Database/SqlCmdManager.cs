/*
 * Creates SqlCommands for one command text on a connection owned by the caller, and keeps only the
 * latest. Create disposes the previous command first, so an earlier command must not be used after
 * the next Create. Dispose and Cancel act on the latest command only and leave the connection
 * open.
 */
using System;
using System.Data.SqlClient;

namespace MivaVex.SecurityManager.WorkerUtils.Database
{
    public class SqlCmdManager : IDisposable
    {
        private readonly string _cmdText;
        private readonly SqlConnection _connection;
        private readonly int _timeout;

        private SqlCommand _lastCommand;

        public SqlCmdManager(string cmdText, SqlConnection connection, int timeout)
        {
            _cmdText = cmdText;
            _connection = connection;
            _timeout = timeout;
        }

        public SqlCommand Create()
        {
            _lastCommand?.Dispose();
            _lastCommand = new SqlCommand(_cmdText, _connection) { CommandTimeout = _timeout };
            return _lastCommand;
        }

        public void Dispose()
        {
            _lastCommand?.Dispose();
        }

        internal void Cancel()
        {
            _lastCommand?.Cancel();
        }
    }
}

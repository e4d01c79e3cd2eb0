using System.Data.SqlClient;

namespace MivaVex.SPCommon.DataLayer
{
    /// <summary>
    /// Makes the commands of one piece of database work: each on the open connection (and
    /// transaction), with the work's text and timeout.
    /// </summary>
    public class SqlManager
    {
        private readonly SqlConnection _connection;
        private readonly SqlTransaction _transaction;
        private readonly string _commandText;
        private readonly int _commandTimeout;

        public SqlManager(SqlConnection connection, SqlTransaction transaction, string commandText, int commandTimeout)
        {
            _connection = connection;
            _transaction = transaction;
            _commandText = commandText;
            _commandTimeout = commandTimeout;
        }

        public SqlCommand Create()
        {
            return new SqlCommand(_commandText, _connection, _transaction) { CommandTimeout = _commandTimeout };
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace MivaVex.SPCommon.DataLayer
{
    /// <summary>
    /// Collects the changes a repository makes and writes them in one transaction on Commit.
    /// </summary>
    public class UnitOfWork
    {
        private readonly List<KeyValuePair<string, Action<SqlCommand>>> _changes = new List<KeyValuePair<string, Action<SqlCommand>>>();

        public DataContext Context { get; } = new DataContext();

        /// <summary>
        /// Queues a command; its parameters are set when Commit runs it, so they carry the values
        /// of that moment.
        /// </summary>
        public void Add(string commandText, Action<SqlCommand> setParameters)
        {
            _changes.Add(new KeyValuePair<string, Action<SqlCommand>>(commandText, setParameters));
        }

        public void Commit()
        {
            if (_changes.Count == 0)
            {
                return;
            }

            using (var connection = new SqlConnection(DatabaseConnectionStringProviderContainer.Instance.ConnectionString))
            {
                connection.Open();
                using (SqlTransaction transaction = connection.BeginTransaction())
                {
                    foreach (var change in _changes)
                    {
                        using (SqlCommand command = new SqlManager(connection, transaction, change.Key, Context.CommandTimeout ?? 30).Create())
                        {
                            change.Value(command);
                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
            }
            _changes.Clear();
        }
    }
}

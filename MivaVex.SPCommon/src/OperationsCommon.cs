using System;
using System.Data.SqlClient;

namespace MivaVex.SPCommon
{
    /// <summary>
    /// The SharePoint farm this server is joined to, reached through the farm's configuration
    /// database.
    /// </summary>
    public class OperationsCommon
    {
        private readonly string _configDatabaseConnectionString;

        public OperationsCommon(string configDatabaseConnectionString, Guid farmId)
        {
            _configDatabaseConnectionString = configDatabaseConnectionString;
            FarmId = farmId;
        }

        public Guid FarmId { get; private set; }

        /// <summary>
        /// True when this server is joined to a farm and the farm object can be read from the
        /// configuration database with the current user's rights.
        /// </summary>
        public bool FarmExists
        {
            get
            {
                if (string.IsNullOrEmpty(_configDatabaseConnectionString) || FarmId == Guid.Empty)
                {
                    return false;
                }

                try
                {
                    using (var connection = new SqlConnection(_configDatabaseConnectionString))
                    using (var command = new SqlCommand("SELECT COUNT(*) FROM [dbo].[Objects] WHERE [Id] = @FarmId", connection))
                    {
                        command.Parameters.AddWithValue("@FarmId", FarmId);
                        connection.Open();
                        return (int)command.ExecuteScalar() > 0;
                    }
                }
                catch (SqlException)
                {
                    return false;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            }
        }
    }
}

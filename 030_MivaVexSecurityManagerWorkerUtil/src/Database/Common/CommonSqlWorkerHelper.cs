/*
 * Looks up one credential for a numeric tenant ID. GetCredentials hands the query to
 * DatabaseManager.ExecuteCommand, binds the tenant ID, and lets ReadAuthorizationCredentials map
 * the first result row. A missing row becomes an AuthorizationException rather than a null return.
 */
using MivaVex.SecurityManager.WorkerUtils.Database.Exception;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace MivaVex.SecurityManager.WorkerUtils.Database.Common
{
    public static class CommonSqlWorkerHelper
    {

        public static AuthorizationCredentials GetCredentials(int tenantId)
        {
            AuthorizationCredentials credential = null;

            // ExecuteCommand may run this lambda again on a fresh connection after a retryable
            // SqlException, so credential simply holds the result of the last attempt.
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, SqlString.GetCredentialsByTenantId, sqlCmdManager =>
            {
                var command = sqlCmdManager.Create();

                command.Parameters.Add("@tenantId", SqlDbType.Int).Value = tenantId;

                credential = ReadAuthorizationCredentials(command);
            });

            if(credential == null)
            {
                throw new AuthorizationException(string.Format("Credentials not found for tenant with ID: {0}", tenantId));
            }
            return credential;
        }

        private static AuthorizationCredentials ReadAuthorizationCredentials(SqlCommand command)
        {
            using (var reader = command.ExecuteReader())
            {
                // Only the first row is mapped, and the query has no ORDER BY, so if a tenant
                // joins to several credentials the server's row order decides which one is
                // returned.
                if (reader.Read())
                {
                    return new AuthorizationCredentials
                    {
                        Id = reader.GetInt32(reader.GetOrdinal("Id")),
                        UserName = reader.GetString(reader.GetOrdinal("UserName")),
                        TenantGuid = reader.GetGuid(reader.GetOrdinal("TenantGuid"))
                    };
                }

                // Reached only when no row came back; the remaining result sets are drained before
                // null is returned.
                DatabaseManager.CheckSqlReaderForRemainingErrors(reader);
                return null;
            }
        }
    }

    static class SqlString
    {
        public static string GetCredentialsByTenantId = @"
            SELECT
	            spc.Username AS UserName,
	            t.TenantGuid as TenantGuid,
	            spc.ID as Id
            FROM
	            dbo.CredentialTenantDetails ad
	            JOIN dbo.SharePointCredentials spc ON ad.CredentialID = spc.ID
	            JOIN dbo.Tenants t ON ad.TenantGuid = t.TenantGuid
            WHERE
	            t.ID = @tenantId";
    }
}

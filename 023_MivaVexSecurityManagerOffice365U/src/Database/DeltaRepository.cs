/*
 * Reads and stores Graph API delta links per tenant and link type, so a later query can resume
 * from the saved point. Reads use a direct SELECT and writes go through an upsert stored
 * procedure, both through DatabaseManager with the default timeout.
 */
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.DeltaLinks;
using MivaVex.SecurityManager.Office365UsersWorker.Model;
using MivaVex.SecurityManager.WorkerUtils.Database;

namespace MivaVex.SecurityManager.Office365UsersWorker.Database
{
    public class DeltaRepository : IDeltaRepoHelper
    {
        /// <summary>
        /// Returns null when no row matches, so callers must handle a missing link, for example on
        /// a tenant's first sync.
        /// </summary>
        public IDeltaLink GetDeltaLink(int tenantId, DeltaLinkTypeEnum deltaLinkType)
        {
            // This empty instance is always replaced inside the callback, either by the read row
            // or by null.
            DeltaLinkDTO link = new DeltaLinkDTO();

            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout,
                "SELECT * FROM [dbo].[GrahpApiDeltaLinks] WHERE TenantId = @tenantId AND DeltaLinkType = @deltaLinkType",
                sqlCmdManager =>
                {
                    var cmd = sqlCmdManager.Create();
                    cmd.Parameters.AddWithValue("@tenantId", tenantId);
                    // The enum is passed as its value and compared with the integer column.
                    cmd.Parameters.AddWithValue("@deltaLinkType", deltaLinkType);
                    using (var reader = cmd.ExecuteReader())
                    {
                        // Only the first matching row is read; any further rows are ignored.
                        if (reader.Read())
                        {
                            link = new DeltaLinkDTO
                            {
                                TenantID = reader.GetInt32(reader.GetOrdinal("TenantID")),
                                DeltaLink = reader.GetString(reader.GetOrdinal("DeltaLink")),
                                DeltaLinkType = (DeltaLinkTypeEnum)reader.GetInt32(reader.GetOrdinal("DeltaLinkType")),
                                CreatedOn = reader.GetDateTime(reader.GetOrdinal("CreatedOn"))
                            };
                        }
                        else
                        {
                            link = null;
                        }
                        // Called before the reader closes so that errors raised after the result
                        // set still surface.
                        DatabaseManager.CheckSqlReaderForRemainingErrors(reader);
                    }
                });

            return link;
        }
        /// <summary>
        /// Insert or update is decided by the stored procedure, keyed on tenant and link type.
        /// </summary>
        public void InsertOrUpdateDataLink(IDeltaLink deltaLink)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout,
                "[dbo].[InsertOrUpdateDeltaLink]",
                sqlCmdManager =>
                {
                    var sqlCmd = sqlCmdManager.Create();
                    sqlCmd.CommandType = System.Data.CommandType.StoredProcedure;

                    sqlCmd.Parameters.AddWithValue("@TenantId", deltaLink.TenantID);
                    sqlCmd.Parameters.AddWithValue("@DeltaLinkType", deltaLink.DeltaLinkType);
                    sqlCmd.Parameters.AddWithValue("@DeltaLink", deltaLink.DeltaLink);
                    sqlCmd.Parameters.AddWithValue("@CreatedOn", deltaLink.CreatedOn);

                    sqlCmd.ExecuteNonQuery();
                });
        }
    }
}

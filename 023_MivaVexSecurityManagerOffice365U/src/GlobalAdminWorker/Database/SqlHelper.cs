/*
 * Stored-procedure wrappers for the global admin worker. ShouldCollectGlobalAdmins asks the
 * database whether a tenant may refresh its global admins now. UpdateTenantsTable records the end
 * of a run: the outcome, a reason, and UTC timestamps for the last refresh and, on success, the
 * last successful sync. Each call opens its own command through DatabaseManager with the default
 * timeout.
 */
using MivaVex.SecurityManager.WorkerUtils.Database;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using System;
using System.Data;

namespace MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker.Database
{
    public static class SqlHelper
    {
        /// <summary>
        /// Always sets the sync status back to Idle. The last successful sync time is set only when
        /// the status is Success, and null is passed otherwise.
        /// </summary>
        public static void UpdateTenantsTable(int tenantId, LastCrawlStatusEnum lastCrawlStatus, string statusReason)
        {
            if (!String.IsNullOrEmpty(statusReason))
            {
                // The reason is cut to its first 512 characters, so a 700-character message keeps
                // 512. A null or empty reason passes through unchanged.
                statusReason = statusReason.Length > 512 ? statusReason.Substring(0, 512) : statusReason;
            }

            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[SetGlobalAdminsRefreshStatus]", sqlManager =>
            {
                var cmd = sqlManager.Create();
                cmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
                cmd.Parameters.Add("@SyncStatus", SqlDbType.Int).Value = SyncStatusEnum.Idle;
                // Written on every call, whatever the outcome, using the UTC clock.
                cmd.Parameters.Add("@LastRefresh", SqlDbType.DateTime).Value = DateTime.UtcNow;
                cmd.Parameters.Add("@LastSuccessfulSyncExecutedOn", SqlDbType.DateTime).Value = (lastCrawlStatus != LastCrawlStatusEnum.Success) ? (object)null : DateTime.UtcNow;
                cmd.Parameters.Add("@CrawlStatus", SqlDbType.SmallInt).Value = lastCrawlStatus;
                cmd.Parameters.Add("@StatusReason", SqlDbType.NVarChar).Value = statusReason;
                // Always true here, since this method is what closes a worker run.
                cmd.Parameters.Add("@IsEndOfWorker", SqlDbType.Bit).Value = true;
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.ExecuteNonQuery();
            });
        }

        public static bool ShouldCollectGlobalAdmins(int tenantId)
        {
            var shouldRun = false;
            
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[CheckIfCanRefreshGlobalAdmins]", sqlCmdManager =>
            {
                var cmd = sqlCmdManager.Create();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
                // The procedure's first column of the first row is cast straight to bool. A null
                // or DBNull result throws instead of returning false.
                shouldRun = (bool) cmd.ExecuteScalar();
            });

            return shouldRun;
        }
       
    }
}

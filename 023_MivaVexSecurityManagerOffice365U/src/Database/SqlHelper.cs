/*
 * Static database helpers for the users worker, each running one stored procedure through
 * DatabaseManager with the default timeout. They cover the refresh gate, the sync status and
 * metrics written after a run, principal roles, and Microsoft 365 active-user details.
 * UpdateTenantsTable returns the timestamps it wrote so the caller can report exactly those values
 * on the bus.
 */
using MivaVex.SecurityManager.Base.DTO.Licenses;
using MivaVex.SecurityManager.Office365UsersWorker.Model;
using MivaVex.Standard.Reflection;
using MivaVex.SecurityManager.WorkerUtils;
using MivaVex.SecurityManager.WorkerUtils.Database;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using System;
using System.Collections.Generic;
using System.Data;

namespace MivaVex.SecurityManager.Office365UsersWorker.Database
{
    public static class SqlHelper
    {
        /// <summary>
        /// Writes the end-of-worker status row and returns the timestamps it sent, so the caller
        /// does not need to read them back.
        /// </summary>
        internal static SyncStatusResult UpdateTenantsTable(int tenantId, LastCrawlStatusEnum lastCrawlStatus, string statusReason)
        {
            if (!string.IsNullOrEmpty(statusReason))
            {
                // Example: a 600-character exception message is stored as its first 512
                // characters; shorter or empty reasons pass unchanged.
                statusReason = statusReason.Length > 512 ? statusReason.Substring(0, 512) : statusReason;
            }

            var lastSync = DateTime.UtcNow;
            // Set only on success; a failed run sends null, so the success time reported to the
            // caller stays the earlier one.
            DateTime? lastSuccessfulSync = lastCrawlStatus == LastCrawlStatusEnum.Success
                                         ? DateTime.UtcNow
                                         : (DateTime?)null;

            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout,
                 "[dbo].[SetUsersRefreshSyncStatus]", sqlManager =>
                 {
                     var refreshCmd = sqlManager.Create();
                     refreshCmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
                     // The sync status is always sent as Success; the crawl status parameter is
                     // what carries Success or Failed.
                     refreshCmd.Parameters.Add("@SyncStatus", SqlDbType.Int).Value = SyncStatusEnum.Success;
                     refreshCmd.Parameters.Add("@LastRefresh", SqlDbType.DateTime).Value = lastSync;
                     refreshCmd.Parameters.Add("@LastSuccessfulSyncExecutedOn", SqlDbType.DateTime).Value = lastSuccessfulSync;
                     refreshCmd.Parameters.Add("@CrawlStatus", SqlDbType.SmallInt).Value = lastCrawlStatus;
                     refreshCmd.Parameters.Add("@StatusReason", SqlDbType.NVarChar).Value = statusReason;
                     // Always true here, marking this write as the end of a worker run.
                     refreshCmd.Parameters.Add("@IsEndOfWorker", SqlDbType.Bit).Value = true;
                     refreshCmd.CommandType = CommandType.StoredProcedure;
                     refreshCmd.ExecuteNonQuery();
                 });

            return new SyncStatusResult
            {
                LastSync = lastSync,
                LastSuccessfulSync = lastSuccessfulSync
            };
        }

        /// <summary>
        /// The procedure must return one non-null bit, because the result is cast straight to bool.
        /// </summary>
        public static bool ShouldCollectUsers(int tenantId)
        {
            bool shouldRun = false;
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[CheckIfCanRefreshUsers]", (sqlCmdManager) =>
            {
                var sqlCmd = sqlCmdManager.Create();
                sqlCmd.CommandType = CommandType.StoredProcedure;
                sqlCmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;

                shouldRun = (bool)sqlCmd.ExecuteScalar();
            });
            return shouldRun;
        }

        /// <summary>
        /// Each count maps to one procedure parameter in the same order, so adding a license type
        /// needs a new argument, parameter and procedure column.
        /// </summary>
        public static void UpdateUserTenantMetrics(int tenantId, int totalUsers, int licensedUsers, int e1LicensedUsers, int e3LicensedUsers, int e5LicensedUsers, int aadP1LicensedUsers, int aadP2LicensedUsers, int a1LicensedUsers, int a3LicensedUsers, int a5LicensedUsers, int f1LicensedUsers, int o365F3LicensedUsers, int m365F3LicensedUsers, int externalUsers)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[InsertOrUpdateUsersTenantMetrics]", (sqlCmdManager) =>
                {
                    var sqlCmd = sqlCmdManager.Create();
                    sqlCmd.CommandType = CommandType.StoredProcedure;
                    sqlCmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
                    sqlCmd.Parameters.Add("@TotalUsers", SqlDbType.Int).Value = totalUsers;
                    sqlCmd.Parameters.Add("@LicensedUsers", SqlDbType.Int).Value = licensedUsers;
                    sqlCmd.Parameters.Add("@E1", SqlDbType.Int).Value = e1LicensedUsers;
                    sqlCmd.Parameters.Add("@E3", SqlDbType.Int).Value = e3LicensedUsers;
                    sqlCmd.Parameters.Add("@E5", SqlDbType.Int).Value = e5LicensedUsers;
                    sqlCmd.Parameters.Add("@AADP1", SqlDbType.Int).Value = aadP1LicensedUsers;
                    sqlCmd.Parameters.Add("@AADP2", SqlDbType.Int).Value = aadP2LicensedUsers;
                    sqlCmd.Parameters.Add("@A1", SqlDbType.Int).Value = a1LicensedUsers;
                    sqlCmd.Parameters.Add("@A3", SqlDbType.Int).Value = a3LicensedUsers;
                    sqlCmd.Parameters.Add("@A5", SqlDbType.Int).Value = a5LicensedUsers;
                    sqlCmd.Parameters.Add("@F1", SqlDbType.Int).Value = f1LicensedUsers;
                    sqlCmd.Parameters.Add("@O365F3", SqlDbType.Int).Value = o365F3LicensedUsers;
                    sqlCmd.Parameters.Add("@M365F3", SqlDbType.Int).Value = m365F3LicensedUsers;
                    sqlCmd.Parameters.Add("@ExternalUsers", SqlDbType.Int).Value = externalUsers;

                    sqlCmd.ExecuteNonQuery();
                });
        }

        /// <summary>
        /// Both role lists go in one call as structured table parameters, built with CopyToTable.
        /// </summary>
        public static void UpdatePrincipalRoles(int tenantId, List<UserRole> userRoles,
            List<UserRole> groupRoles)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[UpdatePrincipalRoles]", manager =>
            {
                var cmd = manager.Create();

                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@TenantID", SqlDbType.Int).Value = tenantId;
                cmd.Parameters.Add("@PrincipalRoles", SqlDbType.Structured).Value = userRoles.CopyToTable();

                cmd.Parameters.Add("@SecurityGroupRoles", SqlDbType.Structured).Value = groupRoles.CopyToTable();
                cmd.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// The report goes in as one structured table for the tenant in a single call.
        /// </summary>
        public static void InsertOrUpdateM365ActiveUserDetail(int tenantId, IEnumerable<Microsoft365ActiveUserDetailDTO> m365ActiveUserDetailReport)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout,
                                           "[dbo].[InsertOrUpdateMicrosoft365ActiveUserDetails]",
                                           sqlCmdManager =>
                                           {
                                               var sqlCmd = sqlCmdManager.Create();
                                               sqlCmd.Parameters.Add("@TenantID", SqlDbType.Int).Value = tenantId;
                                               sqlCmd.Parameters.Add("@TableVariable", SqlDbType.Structured).Value = m365ActiveUserDetailReport.CopyToTable();
                                               sqlCmd.CommandType = CommandType.StoredProcedure;
                                               // A reader is opened only so that
                                               // CheckSqlReaderForRemainingErrors can surface
                                               // errors the procedure raises; no rows are read.
                                               using (var reader = sqlCmd.ExecuteReader())
                                               {
                                                   DatabaseManager.CheckSqlReaderForRemainingErrors(reader);
                                               }
                                           });
        }
    }

    /// <summary>
    /// Carries the two timestamps UpdateTenantsTable wrote; LastSuccessfulSync is null after a
    /// failed run.
    /// </summary>
    internal class SyncStatusResult
    {
        public DateTime LastSync { get; set; }
        public DateTime? LastSuccessfulSync { get; set; }
    }
}

/*
 * Holds the worker's database calls. Each public method passes a stored procedure name, or a
 * statement from SqlString, to DatabaseManager.ExecuteCommand, along with a callback that creates
 * the command, sets its type and parameters and runs it. Read results come back by assigning
 * locals captured by the callback. Reads cover the run gate, the Teams API flag and the stored
 * channel ids. Writes cover group activity rows, channel activity rows, the Teams flag and the
 * tenant's end-of-run status.
 */
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.UnusedContentWorker.Model;
using MivaVex.SecurityManager.WorkerUtils.Database;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using MivaVex.Standard.Reflection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace MivaVex.SecurityManager.UnusedContentWorker.Database
{
    public static class SqlHelper
    {
        /// <summary>
        /// Asks the stored procedure whether unused content detection may run for the tenant. The
        /// scalar is cast straight to bool, so a NULL value or an empty result set throws instead
        /// of reading as false.
        /// </summary>
        public static bool ShouldRunUpdateOnUnusedContent(int tenantId)
        {
            bool shouldRun = false;

            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[CheckIfCanRunUnusedContentDetection]", sqlCmdManager =>
             {
                 var cmd = sqlCmdManager.Create();
                 cmd.CommandType = CommandType.StoredProcedure;

                 cmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;

                 shouldRun = (bool)cmd.ExecuteScalar();
             });

            return shouldRun;
        }

        public static void UpdateTenantsTable(int tenantId, LastCrawlStatusEnum lastCrawlStatus, string statusReason = null)
        {
            // A reason longer than 512 characters is cut to its first 512, so a 600-character
            // message keeps characters 0 to 511. Null and empty reasons pass through untouched.
            if (!string.IsNullOrEmpty(statusReason))
            {
                statusReason = statusReason.Length > 512 ? statusReason.Substring(0, 512) : statusReason;
            }

            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[SetUnusedContentSyncStatus]", sqlManager =>
            {
                var cmd = sqlManager.Create();
                cmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
                // Every call marks sync as Disabled and flags the end of the worker, whatever the
                // crawl status.
                cmd.Parameters.Add("@SyncStatus", SqlDbType.Int).Value = SyncStatusEnum.Disabled;

                cmd.Parameters.Add("@LastRefresh", SqlDbType.DateTime).Value = DateTime.UtcNow;
                // The successful-sync time is set to now only for a Success status; any other
                // status sends null.
                cmd.Parameters.Add("@LastSuccessfulSyncExecutedOn", SqlDbType.DateTime).Value = lastCrawlStatus == LastCrawlStatusEnum.Success ? (DateTime?)DateTime.UtcNow : null;
                cmd.Parameters.Add("@CrawlStatus", SqlDbType.SmallInt).Value = lastCrawlStatus;
                cmd.Parameters.Add("@StatusReason", SqlDbType.NVarChar).Value = statusReason;
                cmd.Parameters.Add("@IsEndOfWorker", SqlDbType.Bit).Value = true;
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// Sends all group rows in one call as a table-valued parameter. If the caller passes a
        /// lazy LINQ query, it is enumerated here, inside the callback, when the table is built.
        /// </summary>
        public static void UpdateUnusedContentData(IEnumerable<DetectUnusedContentType> unusedContentData)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[UpdateGroupsUnusedContent]", sqlCmdManager =>
             {
                 var cmd = sqlCmdManager.Create();
                 cmd.CommandType = CommandType.StoredProcedure;

                 cmd.Parameters.Add("@UnusedContentData", SqlDbType.Structured).Value = unusedContentData.CopyToTable<DetectUnusedContentType>();

                 cmd.ExecuteNonQuery();
             });
        }

        /// <summary>
        /// Returns one entry per result row with the three ids filled in; the last-activity value
        /// is not assigned here.
        /// </summary>
        public static List<ChannelLastActivityData> GetChannelsData(int tenantId)
        {
            var channels = new List<ChannelLastActivityData>();

            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[GetAllChannelActivity]", sqlCmdManager =>
            {
                var cmd = sqlCmdManager.Create();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@tenantId", SqlDbType.Int).Value = tenantId;

                channels = ReadChannelsResultData(cmd);
            });


            return channels;
        }

        public static void UpdateTeamsProtectedApiStatus(int tenantId, bool isEnabled)
        {
            // Writes the tenant's chat activity flag with the parameterized UPDATE from SqlString;
            // a tenant id with no row updates nothing.
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, SqlString.UpdateTeamsApiStatus, sqlCmdManager =>
            {
                var cmd = sqlCmdManager.Create();
                cmd.CommandType = CommandType.Text;

                cmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
                cmd.Parameters.Add("@newStatus", SqlDbType.Bit).Value = isEnabled;

                cmd.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// Column ordinals are looked up once before the loop, so a missing column name throws
        /// before any row is read. ID must be an int, ChannelObjectID a string and GroupObjectID a
        /// GUID; a database NULL in any of them makes the typed getter throw.
        /// </summary>
        private static List<ChannelLastActivityData> ReadChannelsResultData(SqlCommand cmd)
        {
            var d = new List<ChannelLastActivityData>();

            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                var idIndex = reader.GetOrdinal("ID");
                var channelObjectIdIndex = reader.GetOrdinal("ChannelObjectID");
                var groupObjectIdIndex = reader.GetOrdinal("GroupObjectID");

                while (reader.Read())
                {
                    d.Add(new ChannelLastActivityData
                    {
                        ChannelId = reader.GetInt32(idIndex),
                        ChannelSpId = reader.GetString(channelObjectIdIndex),
                        GroupSpId = reader.GetGuid(groupObjectIdIndex)
                    });

                }

                // Runs only after every row has been consumed, just before the list is returned.
                DatabaseManager.CheckSqlReaderForRemainingErrors(reader);

                return d;
            }
        }

        public static void UpdateGroupChannelActivity(IEnumerable<ChannelLastActivityData> channelActivity)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[UpdateChannelActivities]", sqlCmdManager =>
            {
                var cmd = sqlCmdManager.Create();
                cmd.CommandType = CommandType.StoredProcedure;

                // Every item must carry a ChannelLastActivity value, because ChannelActivityType
                // reads .Value from it. The sync manager passes only channels whose value it has
                // just set.
                cmd.Parameters.Add("@ChannelActivity", SqlDbType.Structured).Value = channelActivity.Select(x => new ChannelActivityType(x)).CopyToTable<ChannelActivityType>();

                cmd.ExecuteNonQuery();
            });

        }

        /// <summary>
        /// Uses the same scalar cast as the run gate: a tenant with no row, or a NULL flag, throws
        /// rather than reading as false.
        /// </summary>
        public static bool GetIsTeamsApiEnabled(int tenantId)
        {
            bool result = false;
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, SqlString.GetIsTeamsApiEnabled, sqlCmdManager =>
            {
                var cmd = sqlCmdManager.Create();
                cmd.CommandType = CommandType.Text;

                cmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;

                result = (bool)cmd.ExecuteScalar();
            });

            return result;
        }

    }

    public static class SqlString
    {
        public static string UpdateTeamsApiStatus = @"
			UPDATE
                [dbo].[Tenants]
			SET
                IsTeamsChatActivityEnabled = @newStatus
			WHERE
                ID = @TenantId";

        public static string GetIsTeamsApiEnabled = @"
            SELECT
                IsTeamsChatActivityEnabled
            FROM
                dbo.Tenants
            WHERE
                ID = @TenantId";
    }

}

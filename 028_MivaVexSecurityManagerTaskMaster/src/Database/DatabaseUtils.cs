/*
 * Reads and writes per-tenant refresh bookkeeping in SQL Server for site collections, security
 * groups, global admins, users, autodiscover and unused content, plus one option flag. Each reader
 * passes DatabaseManager.ExecuteCommand a timeout, command text and a callback; the callback
 * creates the command, adds any parameters and hands it to a private Parse method, and the outer
 * method returns the list that the callback assigns. Each Parse method looks up column ordinals
 * once and maps each row to a status model. NULL timestamps stay null and a NULL status becomes
 * SyncStatusEnum.Unknown. Each Update method sends a status int and an optional timestamp to a Set
 * stored procedure through ExecuteNonQuery.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.TaskMaster.Models.TableTypes;
using MivaVex.SecurityManager.TaskMaster.Models;
using MivaVex.SecurityManager.WorkerUtils.Database;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;

namespace MivaVex.SecurityManager.TaskMaster.Database
{
    /// <summary>
    /// The class has no fields, so methods share no state. Each call builds its own command through
    /// the manager and can be made independently of the others.
    /// </summary>
    public static class DatabaseUtils
    {
        /// <summary>
        /// Returns every row from GetSiteCollectionRefreshStatuses except rows whose SiteType is
        /// NULL, which the parser drops instead of failing on them.
        /// </summary>
        public static IEnumerable<SiteCollectionRefreshStatus> GetSiteCollectionRefreshStatuses()
        {
            // Starts empty and is replaced by the callback's list. If the callback never assigns
            // it, the caller gets an empty sequence, not null.
            var refreshStatuses = new List<SiteCollectionRefreshStatus>();

            DatabaseManager.ExecuteCommand(
                DatabaseManager.DefaultCommandTimeout,
                "[dbo].[GetSiteCollectionRefreshStatuses]",
                manager =>
                {
                    SqlCommand command = manager.Create();
                    // The command text is a procedure name with no parameters, so the type is set
                    // to StoredProcedure before the reader is opened.
                    command.CommandType = CommandType.StoredProcedure;

                    // Assigning the captured variable is the only way the parsed rows get out of
                    // the callback to the return statement below.
                    refreshStatuses = ParseSiteCollectionRefreshStatusCommand(command);
                });
            return refreshStatuses;
        }

        /// <summary>
        /// Maps reader rows into SiteCollectionRefreshStatus objects in the order the result set
        /// returns them. The ordinals are resolved once before the loop, so a renamed or missing
        /// column throws from GetOrdinal before any row is read, even when the result set is empty.
        /// </summary>
        private static List<SiteCollectionRefreshStatus> ParseSiteCollectionRefreshStatusCommand(SqlCommand command)
        {
            var refreshStatuses = new List<SiteCollectionRefreshStatus>();

            using (var dataReader = command.ExecuteReader())
            {
                var idOrdinal = dataReader.GetOrdinal("ID");
                var tenantIdOrdinal = dataReader.GetOrdinal("TenantID");
                var tenantGuidOrdinal = dataReader.GetOrdinal("TenantGuid");
                var lastRefreshOrdinal = dataReader.GetOrdinal("LastRefresh");
                var lastFullSyncOrdinal = dataReader.GetOrdinal("LastFullSyncExecutedOn");
                // This holds an ordinal like the others despite its name, and is used only as an
                // index into the row.
                var lastCrawlDuration = dataReader.GetOrdinal("LastCrawlDurationSeconds");
                var lastDetectedChangeOrdinal = dataReader.GetOrdinal("LastDetectedChange");
                var alwaysPerformedFullSyncOrdinal = dataReader.GetOrdinal("AlwaysPerformFullSync");
                var syncStatusOrdinal = dataReader.GetOrdinal("SyncStatus");
                var urlOrdinal = dataReader.GetOrdinal("Url");
                var usernameOrdinal = dataReader.GetOrdinal("Username");
                var rootWebSPObjectIdOrdinal = dataReader.GetOrdinal("RootWebSPObjectID");
                var siteTypeOrdinal = dataReader.GetOrdinal("SiteType");
                var crawlerDepthOrdinal = dataReader.GetOrdinal("CrawlDepth");

                while (dataReader.Read())
                {
                    // SiteType is read first because it decides whether the row is kept at all.
                    // The int is cast straight to the enum, so a number with no matching member
                    // still passes through unchecked.
                    SiteTypeEnum? siteTypeEnum = dataReader.IsDBNull(siteTypeOrdinal)
                        ? null
                        : (SiteTypeEnum?) dataReader.GetInt32(siteTypeOrdinal);

                    // Rows without a site type are skipped entirely. For example, three rows with
                    // SiteType 1, NULL and 2 produce two statuses.
                    if (siteTypeEnum == null) continue;

                    // ID, TenantID, TenantGuid, AlwaysPerformFullSync, Url, Username and
                    // CrawlDepth are read with no NULL check, so a NULL in any of them throws and
                    // aborts the whole read. SpecifyKind tags timestamps as UTC without shifting
                    // them, so a stored 08:00 stays 08:00 but is now treated as UTC.
                    refreshStatuses.Add(new SiteCollectionRefreshStatus
                    {
                        Id = dataReader.GetInt32(idOrdinal),
                        TenantId = dataReader.GetInt32(tenantIdOrdinal),
                        TenantGuid = dataReader.GetGuid(tenantGuidOrdinal),
                        LastRefresh = dataReader.IsDBNull(lastRefreshOrdinal)
                            ? (DateTime?) null
                            : DateTime.SpecifyKind(dataReader.GetDateTime(lastRefreshOrdinal),
                                DateTimeKind.Utc),
                        LastFullSyncExecutedOn = dataReader.IsDBNull(lastFullSyncOrdinal)
                            ? (DateTime?) null
                            : DateTime.SpecifyKind(dataReader.GetDateTime(lastFullSyncOrdinal),
                                DateTimeKind.Utc),
                        LastDetectedChange = dataReader.IsDBNull(lastDetectedChangeOrdinal)
                            ? (DateTime?) null
                            : DateTime.SpecifyKind(dataReader.GetDateTime(lastDetectedChangeOrdinal),
                                DateTimeKind.Utc),
                        AlwaysPerformFullSync = dataReader.GetBoolean(alwaysPerformedFullSyncOrdinal),
                        LastCrawlDurationSeconds = dataReader.IsDBNull(lastCrawlDuration)
                            ? (double?) null
                            : dataReader.GetDouble(lastCrawlDuration),
                        SyncStatus = dataReader.IsDBNull(syncStatusOrdinal)
                            ? SyncStatusEnum.Unknown
                            : (SyncStatusEnum) dataReader.GetInt32(syncStatusOrdinal),
                        SiteUrl = dataReader.GetString(urlOrdinal),
                        SiteType = siteTypeEnum.Value,
                        Username = dataReader.GetString(usernameOrdinal),
                        SharePointObjectId = dataReader.IsDBNull(rootWebSPObjectIdOrdinal)
                            ? (int?) null
                            : dataReader.GetInt32(rootWebSPObjectIdOrdinal),
                        CrawlDepth = (CrawlerDepthEnum)dataReader.GetInt32(crawlerDepthOrdinal)
                    });
                }

                // Called after the last Read, while the reader is still open inside the using
                // block, so it works on the same reader before disposal.
                DatabaseManager.CheckSqlReaderForRemainingErrors(dataReader);
            }

            // The list is fully built before returning, so callers enumerating the IEnumerable do
            // not touch the closed reader.
            return refreshStatuses;
        }

        /// <summary>
        /// Writes one site collection's sync status and, optionally, its last refresh time. Leaving
        /// lastRefresh out sends SQL NULL, and the procedure decides how to treat it.
        /// </summary>
        public static void UpdateSiteCollectionSyncStatus(int siteCollectionId, SyncStatusEnum syncStatus,
            DateTime? lastRefresh = null)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout,
                "[dbo].[SetSiteCollectionSyncStatus]",
                manager =>
                {
                    var command = manager.Create();
                    command.CommandType = CommandType.StoredProcedure;

                    command.Parameters.Add("@SiteCollectionId", SqlDbType.Int).Value = siteCollectionId;
                    // The enum is sent as its underlying int, the same form the readers cast back
                    // to SyncStatusEnum.
                    command.Parameters.Add("@SyncStatus", SqlDbType.Int).Value = (int) syncStatus;
                    // Boxing a null DateTime? gives a null object, so the coalesce substitutes
                    // DBNull.Value. A parameter whose Value is null is not sent at all.
                    // SqlDbType.DateTime has a narrower range and coarser precision than DateTime,
                    // and the Kind flag is not sent.
                    command.Parameters.Add("@LastRefresh", SqlDbType.DateTime).Value = (object) lastRefresh ?? DBNull.Value;
                    command.ExecuteNonQuery();
                });
        }

        /// <summary>
        /// Returns all rows of GetSecurityGroupsRefreshStatuses with no filtering, parsed by the
        /// same method as the single-group lookup below.
        /// </summary>
        public static IEnumerable<SecurityGroupRefreshStatus> GetUnifiedGroupsRefreshStatuses()
        {
            var refreshStatuses = new List<SecurityGroupRefreshStatus>();

            DatabaseManager.ExecuteCommand(
                DatabaseManager.DefaultCommandTimeout,
                "[dbo].[GetSecurityGroupsRefreshStatuses]",
                manager =>
                {
                    SqlCommand command = manager.Create();
                    command.CommandType = CommandType.StoredProcedure;

                    refreshStatuses = ParseUnifiedGroupsRefreshStatusCommand(command);
                });
            return refreshStatuses;
        }

        /// <summary>
        /// Looks up one group by tenant id and group GUID using SqlString text. CommandType is left
        /// at its default, Text, unlike the procedure calls in this class.
        /// </summary>
        public static SecurityGroupRefreshStatus GetUnifiedGroupsRefreshStatus(int tenantId, Guid groupGuid)
        {
            var status = new List<SecurityGroupRefreshStatus>();

            DatabaseManager.ExecuteCommand(
                DatabaseManager.DefaultCommandTimeout,
                SqlString.GetSecurityGroupsRefreshStatusByGroupGuid,
                manager =>
                {
                    var command = manager.Create();
                    command.Parameters.Add("@tenantId", SqlDbType.Int).Value = tenantId;
                    // These parameter names must match the placeholders in the SqlString text. The
                    // procedures use different casing for theirs.
                    command.Parameters.Add("@groupGuid", SqlDbType.UniqueIdentifier).Value = groupGuid;

                    // Reuses the list parser, so a single lookup goes through the same column
                    // mapping and NULL handling as the full list.
                    status = ParseUnifiedGroupsRefreshStatusCommand(command);
                });
            // FirstOrDefault yields null when no row matches. If several rows come back, only the
            // first is used.
            return status.FirstOrDefault();
        }

        /// <summary>
        /// Shared by the all-groups and single-group lookups, so both command texts must return
        /// GroupObjectID, TenantID, LastRefresh and SyncStatus columns.
        /// </summary>
        private static List<SecurityGroupRefreshStatus> ParseUnifiedGroupsRefreshStatusCommand(SqlCommand command)
        {
            var refreshStatuses = new List<SecurityGroupRefreshStatus>();

            using (var dataReader = command.ExecuteReader())
            {
                var idOrdinal = dataReader.GetOrdinal("GroupObjectID");
                var tenantIdOrdinal = dataReader.GetOrdinal("TenantID");
                var lastRefreshOrdinal = dataReader.GetOrdinal("LastRefresh");
                var syncStatusOrdinal = dataReader.GetOrdinal("SyncStatus");

                while (dataReader.Read())
                {
                    // Id and GroupObjectId are both filled from the GroupObjectID column, so they
                    // always hold the same Guid. GroupObjectID and TenantID are read without NULL
                    // checks.
                    refreshStatuses.Add(new SecurityGroupRefreshStatus
                    {
                        Id = dataReader.GetGuid(idOrdinal),
                        GroupObjectId = dataReader.GetGuid(idOrdinal),
                        TenantId = dataReader.GetInt32(tenantIdOrdinal),
                        LastRefresh = dataReader.IsDBNull(lastRefreshOrdinal)
                            ? (DateTime?) null
                            : DateTime.SpecifyKind(dataReader.GetDateTime(lastRefreshOrdinal),
                                DateTimeKind.Utc),
                        SyncStatus = dataReader.IsDBNull(syncStatusOrdinal)
                            ? SyncStatusEnum.Unknown
                            : (SyncStatusEnum) dataReader.GetInt32(syncStatusOrdinal)
                    });
                }

                DatabaseManager.CheckSqlReaderForRemainingErrors(dataReader);
            }

            return refreshStatuses;
        }

        /// <summary>
        /// Groups are keyed by object GUID together with tenant id. The tenant-level updates below
        /// take only a tenant id.
        /// </summary>
        public static void UpdateSecurityGroupSyncStatus(Guid groupObjectId, int tenantId, SyncStatusEnum syncStatus,
            DateTime? lastRefresh = null)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout,
                "[dbo].[SetSecurityGroupSyncStatus]",
                manager =>
                {
                    var command = manager.Create();
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add("@SecurityGroupID", SqlDbType.UniqueIdentifier).Value = groupObjectId;
                    command.Parameters.Add("@TenantID", SqlDbType.Int).Value = tenantId;
                    command.Parameters.Add("@SyncStatus", SqlDbType.Int).Value = (int) syncStatus;
                    command.Parameters.Add("@LastRefresh", SqlDbType.DateTime).Value = (object) lastRefresh ?? DBNull.Value;
                    command.ExecuteNonQuery();
                });
        }

        /// <summary>
        /// The global admins, users and unused content readers share the
        /// RefreshStatusBase&lt;int&gt; shape, built as RefreshStatusSimple, with Id taken from
        /// each row's ID column.
        /// </summary>
        public static IEnumerable<RefreshStatusBase<int>> GetAllGlobalAdminsRefreshStatuses()
        {
            var refreshStatuses = new List<RefreshStatusBase<int>>();

            DatabaseManager.ExecuteCommand(
                DatabaseManager.DefaultCommandTimeout,
                "[dbo].[GetGlobalAdminsRefreshStatuses]",
                manager =>
                {
                    SqlCommand command = manager.Create();
                    command.CommandType = CommandType.StoredProcedure;

                    // The parser returns List<RefreshStatusBase<int>>, which is exposed to callers
                    // only as an IEnumerable.
                    refreshStatuses = ParseGlobalAdminsRefreshStatusCommand(command);
                });
            return refreshStatuses;
        }

        /// <summary>
        /// Reads the GlobalAdmins-prefixed status columns. Only ID is read without a NULL check.
        /// </summary>
        private static List<RefreshStatusBase<int>> ParseGlobalAdminsRefreshStatusCommand(SqlCommand command)
        {
            var refreshStatuses = new List<RefreshStatusBase<int>>();

            using (var dataReader = command.ExecuteReader())
            {
                var idOrdinal = dataReader.GetOrdinal("ID");
                // The prefixed column names tie this parser to its procedure's result set, so it
                // cannot be reused for the users or unused content columns.
                var lastRefreshOrdinal = dataReader.GetOrdinal("GlobalAdminsLastRefresh");
                var syncStatusOrdinal = dataReader.GetOrdinal("GlobalAdminsSyncStatus");

                while (dataReader.Read())
                {
                    refreshStatuses.Add(new RefreshStatusSimple
                    {
                        Id = dataReader.GetInt32(idOrdinal),
                        LastRefresh = dataReader.IsDBNull(lastRefreshOrdinal)
                            ? (DateTime?) null
                            : DateTime.SpecifyKind(dataReader.GetDateTime(lastRefreshOrdinal),
                                DateTimeKind.Utc),
                        SyncStatus = dataReader.IsDBNull(syncStatusOrdinal)
                            ? SyncStatusEnum.Unknown
                            : (SyncStatusEnum) dataReader.GetInt32(syncStatusOrdinal)
                    });
                }

                DatabaseManager.CheckSqlReaderForRemainingErrors(dataReader);
            }

            return refreshStatuses;
        }

        /// <summary>
        /// Takes the same parameters as the users and unused content updates: tenant id, status int
        /// and an optional last refresh.
        /// </summary>
        public static void UpdateGlobalAdminsRefreshStatus(int tenantId, SyncStatusEnum syncStatus,
            DateTime? lastRefresh = null)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout,
                "[dbo].[SetGlobalAdminsRefreshStatus]",
                manager =>
                {
                    var command = manager.Create();
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
                    command.Parameters.Add("@SyncStatus", SqlDbType.Int).Value = (int) syncStatus;
                    command.Parameters.Add("@LastRefresh", SqlDbType.DateTime).Value = (object) lastRefresh ?? DBNull.Value;
                    command.ExecuteNonQuery();
                });
        }

        /// <summary>
        /// Full list counterpart of GetUsersRefreshStatus. Both share
        /// ParseUsersRefreshStatusCommand.
        /// </summary>
        public static IEnumerable<RefreshStatusBase<int>> GetUsersRefreshStatuses()
        {
            var refreshStatuses = new List<RefreshStatusBase<int>>();

            DatabaseManager.ExecuteCommand(
                DatabaseManager.DefaultCommandTimeout,
                "[dbo].[GetUsersRefreshStatuses]",
                manager =>
                {
                    SqlCommand command = manager.Create();
                    command.CommandType = CommandType.StoredProcedure;

                    refreshStatuses = ParseUsersRefreshStatusCommand(command);
                });
            return refreshStatuses;
        }

        public static RefreshStatusBase<int> GetUsersRefreshStatus(int tenantId)
        {
            var status = new List<RefreshStatusBase<int>>();

            DatabaseManager.ExecuteCommand(
                DatabaseManager.DefaultCommandTimeout,
                SqlString.GetUsersRefreshStatusByTenantId,
                manager =>
                {
                    var command = manager.Create();
                    command.Parameters.Add("@tenantId", SqlDbType.Int).Value = tenantId;

                    status = ParseUsersRefreshStatusCommand(command);
                });
            return status.FirstOrDefault();
        }

        /// <summary>
        /// Used by both users readers, so the procedure and the text query must both expose ID,
        /// UsersLastRefresh and UsersRefreshSyncStatus.
        /// </summary>
        private static List<RefreshStatusBase<int>> ParseUsersRefreshStatusCommand(SqlCommand command)
        {
            var refreshStatuses = new List<RefreshStatusBase<int>>();

            using (var dataReader = command.ExecuteReader())
            {
                var idOrdinal = dataReader.GetOrdinal("ID");
                // The status column is named UsersRefreshSyncStatus rather than following the
                // LastRefresh and SyncStatus pattern of the other parsers.
                var lastRefreshOrdinal = dataReader.GetOrdinal("UsersLastRefresh");
                var syncStatusOrdinal = dataReader.GetOrdinal("UsersRefreshSyncStatus");

                while (dataReader.Read())
                {
                    refreshStatuses.Add(new RefreshStatusSimple
                    {
                        Id = dataReader.GetInt32(idOrdinal),
                        LastRefresh = dataReader.IsDBNull(lastRefreshOrdinal)
                            ? (DateTime?) null
                            : DateTime.SpecifyKind(dataReader.GetDateTime(lastRefreshOrdinal),
                                DateTimeKind.Utc),
                        SyncStatus = dataReader.IsDBNull(syncStatusOrdinal)
                            ? SyncStatusEnum.Unknown
                            : (SyncStatusEnum) dataReader.GetInt32(syncStatusOrdinal)
                    });
                }

                DatabaseManager.CheckSqlReaderForRemainingErrors(dataReader);
            }

            return refreshStatuses;
        }

        /// <summary>
        /// Omitting lastRefresh sends SQL NULL, the same as the other Update methods.
        /// </summary>
        public static void UpdateUsersRefreshSyncStatus(int tenantId, SyncStatusEnum syncStatus,
            DateTime? lastRefresh = null)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout,
                "[dbo].[SetUsersRefreshSyncStatus]",
                manager =>
                {
                    var command = manager.Create();
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
                    command.Parameters.Add("@SyncStatus", SqlDbType.Int).Value = (int) syncStatus;
                    command.Parameters.Add("@LastRefresh", SqlDbType.DateTime).Value = (object) lastRefresh ?? DBNull.Value;
                    command.ExecuteNonQuery();
                });
        }

        /// <summary>
        /// Returns every row from GetAutodiscoverRefreshStatuses, including the ScanOneDrive flag
        /// for each tenant.
        /// </summary>
        public static IEnumerable<AutoDiscoverRefreshStatus> GetAutodiscoverRefreshStatuses()
        {
            var refreshStatuses = new List<AutoDiscoverRefreshStatus>();

            DatabaseManager.ExecuteCommand(
                DatabaseManager.DefaultCommandTimeout,
                "[dbo].[GetAutodiscoverRefreshStatuses]",
                manager =>
                {
                    SqlCommand command = manager.Create();
                    command.CommandType = CommandType.StoredProcedure;

                    refreshStatuses = parseAutoDiscoverStatusCommand(command);
                });
            return refreshStatuses;
        }

        /// <summary>
        /// Single-tenant autodiscover lookup through SqlString text. Returns null when no row
        /// matches.
        /// </summary>
        public static AutoDiscoverRefreshStatus GetAutodiscoverStatus(int tenantId)
        {
            var status = new List<AutoDiscoverRefreshStatus>();

            DatabaseManager.ExecuteCommand(
                DatabaseManager.DefaultCommandTimeout,
                SqlString.GetAutodiscoverRefreshStatusByTenantId,
                manager =>
                {
                    var command = manager.Create();
                    command.Parameters.Add("@tenantId", SqlDbType.Int).Value = tenantId;

                    status = parseAutoDiscoverStatusCommand(command);
                });
            return status.FirstOrDefault();
        }

        /// <summary>
        /// Adds ScanOneDrive to the common id, timestamp and status fields. It is read with
        /// GetBoolean and no NULL check, so a NULL or non-bit value in any row throws.
        /// </summary>
        private static List<AutoDiscoverRefreshStatus> parseAutoDiscoverStatusCommand(SqlCommand command)
        {
            var refreshStatuses = new List<AutoDiscoverRefreshStatus>();

            using (var dataReader = command.ExecuteReader())
            {
                var idOrdinal = dataReader.GetOrdinal("ID");
                var lastRefreshOrdinal = dataReader.GetOrdinal("AutodiscoverLastRefresh");
                var syncStatusOrdinal = dataReader.GetOrdinal("AutodiscoverSyncStatus");
                var scanOneDriveOrdinal = dataReader.GetOrdinal("ScanOneDrive");

                while (dataReader.Read())
                {
                    refreshStatuses.Add(new AutoDiscoverRefreshStatus
                    {
                        Id = dataReader.GetInt32(idOrdinal),
                        LastRefresh = dataReader.IsDBNull(lastRefreshOrdinal)
                            ? (DateTime?) null
                            : DateTime.SpecifyKind(dataReader.GetDateTime(lastRefreshOrdinal),
                                DateTimeKind.Utc),
                        SyncStatus = dataReader.IsDBNull(syncStatusOrdinal)
                            ? SyncStatusEnum.Unknown
                            : (SyncStatusEnum) dataReader.GetInt32(syncStatusOrdinal),
                        ScanOneDrive = dataReader.GetBoolean(scanOneDriveOrdinal)
                    });
                }

                DatabaseManager.CheckSqlReaderForRemainingErrors(dataReader);
            }

            return refreshStatuses;
        }

        /// <summary>
        /// The lastRefresh argument is forwarded to the procedure under a different parameter name.
        /// </summary>
        public static void UpdateAutodiscoverSyncStatus(int tenantId, SyncStatusEnum syncStatus,
            DateTime? lastRefresh = null)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout,
                "[dbo].[SetAutodiscoverSyncStatus]",
                manager =>
                {
                    var command = manager.Create();
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
                    command.Parameters.Add("@SyncStatus", SqlDbType.Int).Value = (int) syncStatus;
                    // This procedure takes the timestamp as @LastRun, not @LastRefresh. The name
                    // must match the procedure's parameter, or SQL Server rejects the call.
                    command.Parameters.Add("@LastRun", SqlDbType.DateTime).Value = (object) lastRefresh ?? DBNull.Value;
                    command.ExecuteNonQuery();
                });
        }

        /// <summary>
        /// Returns every row of GetUnusedContentRefreshStatus as RefreshStatusSimple. Unlike the
        /// other kinds, this one has no single-tenant lookup in this class.
        /// </summary>
        public static IEnumerable<RefreshStatusBase<int>> GetUnusedContentRefreshStatuses()
        {
            var refreshStatuses = new List<RefreshStatusBase<int>>();

            DatabaseManager.ExecuteCommand(
                DatabaseManager.DefaultCommandTimeout,
                "[dbo].[GetUnusedContentRefreshStatus]",
                manager =>
                {
                    SqlCommand command = manager.Create();
                    command.CommandType = CommandType.StoredProcedure;

                    // ParseUnususedContentRefreshStatusCommand is the only parser that reads the
                    // UnusedContent-prefixed columns.
                    refreshStatuses = ParseUnususedContentRefreshStatusCommand(command);
                });
            return refreshStatuses;
        }
        
        /// <summary>
        /// Maps ID, UnusedContentLastRefresh and UnusedContentSyncStatus. Only ID must be non-null.
        /// </summary>
        private static List<RefreshStatusBase<int>> ParseUnususedContentRefreshStatusCommand(SqlCommand command)
        {
            var refreshStatuses = new List<RefreshStatusBase<int>>();

            using (var dataReader = command.ExecuteReader())
            {
                var idOrdinal = dataReader.GetOrdinal("ID");
                var lastRefreshOrdinal = dataReader.GetOrdinal("UnusedContentLastRefresh");
                var syncStatusOrdinal = dataReader.GetOrdinal("UnusedContentSyncStatus");

                while (dataReader.Read())
                {
                    refreshStatuses.Add(new RefreshStatusSimple
                    {
                        Id = dataReader.GetInt32(idOrdinal),
                        LastRefresh = dataReader.IsDBNull(lastRefreshOrdinal)
                            ? (DateTime?)null
                            : DateTime.SpecifyKind(dataReader.GetDateTime(lastRefreshOrdinal),
                                DateTimeKind.Utc),
                        SyncStatus = dataReader.IsDBNull(syncStatusOrdinal)
                            ? SyncStatusEnum.Unknown
                            : (SyncStatusEnum)dataReader.GetInt32(syncStatusOrdinal)
                    });
                }

                DatabaseManager.CheckSqlReaderForRemainingErrors(dataReader);
            }

            return refreshStatuses;
        }


        /// <summary>
        /// Writes the unused content status for one tenant. Omitting lastRefresh sends SQL NULL
        /// through the same coalesce as the other updates.
        /// </summary>
        public static void UpdateUnusedContentRefreshSyncStatus(int tenantId, SyncStatusEnum syncStatus,
            DateTime? lastRefresh = null)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout,
                "[dbo].[SetUnusedContentSyncStatus]",
                manager =>
                {
                    var command = manager.Create();
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
                    command.Parameters.Add("@SyncStatus", SqlDbType.Int).Value = (int) syncStatus;
                    command.Parameters.Add("@LastRefresh", SqlDbType.DateTime).Value = (object) lastRefresh ?? DBNull.Value;
                    command.ExecuteNonQuery();
                });
        }

        /// <summary>
        /// Reads one option row and parses its OptionValue as a boolean. Returns false when no row
        /// comes back, when the text does not parse, or when the callback never runs.
        /// </summary>
        public static bool GetUnusedContentWorkerIgnoreNonWorkingHoursLimitation()
        {
            var ignoreLimitaion = false;

            DatabaseManager.ExecuteCommand(
                DatabaseManager.DefaultCommandTimeout,
                SqlString.GetUnusedContentWorkerIgnoreNonWorkingHoursLimitation,
                (manager) =>
                {
                    // The command type is left at Text, and no parameters are added, so the
                    // SqlString text must stand on its own.
                    var sqlCommand = manager.Create();
                    
                    using (var dataReader = sqlCommand.ExecuteReader())
                    {
                        // Only the first row is examined. Any further rows are left unread before
                        // the check below.
                        if (dataReader.Read())
                        {
                            // TryParse accepts "True" or "false" in any letter case. Text such as
                            // "1" or "yes" fails and leaves ignoreLimitaion false. A NULL
                            // OptionValue throws from GetString instead.
                            bool.TryParse(dataReader.GetString(dataReader.GetOrdinal("OptionValue")), out ignoreLimitaion);
                        }

                        // Called whether or not a row was read, still inside the using block, so
                        // the reader is open when it runs.
                        DatabaseManager.CheckSqlReaderForRemainingErrors(dataReader);
                    }
                });

            return ignoreLimitaion;
        }
    }
}

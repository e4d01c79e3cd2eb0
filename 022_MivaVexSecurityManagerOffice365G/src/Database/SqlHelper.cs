/*
 * Wraps the SQL Server stored procedures that the groups worker calls to read and write group,
 * membership, channel, principal, sync-status and site data for one tenant. Each public method
 * builds a stored-procedure command inside a callback given to DatabaseManager.ExecuteCommand or
 * DatabaseManager.BatchInsert. Collections are sent as table-valued parameters produced by
 * CopyToTable, and bare ids are first projected to objects with a single ID column. Readers are
 * fully consumed before CheckSqlReaderForRemainingErrors is called on them. Results are collected
 * in locals captured by the callback and returned once the helper call finishes.
 */
using MivaVex.SecurityManager.Office365GroupsWorker.Model;
using MivaVex.SecurityManager.WorkerUtils.Database;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using LastCrawlStatusEnum = MivaVex.SecurityManager.WorkerUtils.Database.Enum.LastCrawlStatusEnum;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.Standard.Reflection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace MivaVex.SecurityManager.Office365GroupsWorker.Database
{
  public static class SqlHelper
  {
    /// <summary>
    /// Returns one tuple per row of the procedure's result: the group id from the ID column, and
    /// DatabaseID, which is null when the column holds DBNull.
    /// </summary>
    public static List<Tuple<Guid, int?>> ShouldUpdateGroups(
      int tenantId,
      List<Guid> groupObjectIds
    )
    {
      var runningGroups = new List<Tuple<Guid, int?>>();
      DatabaseManager.ExecuteCommand(
        DatabaseManager.DefaultCommandTimeout,
        "[dbo].[CheckIfCanRefreshSecurityGroup]",
        sqlManager =>
        {
          var cmd = sqlManager.Create();
          cmd.CommandType = CommandType.StoredProcedure;
          // Guids are wrapped in anonymous objects with an ID property so that CopyToTable yields
          // a one-column table for the structured parameter.
          cmd.Parameters.Add("@GroupObjectIDs", SqlDbType.Structured).Value = groupObjectIds
            .Select((x) => new { ID = x })
            .CopyToTable();
          cmd.Parameters.Add("@TenantID", SqlDbType.Int).Value = tenantId;
          using (var reader = cmd.ExecuteReader())
          {
            // Ordinals are looked up once, before the loop, so each row is read by index instead
            // of by name.
            var idOrdinal = reader.GetOrdinal("ID");
            var databaseIdOrdinal = reader.GetOrdinal("DatabaseID");

            while (reader.Read())
            {
              runningGroups.Add(
                new Tuple<Guid, int?>(
                  reader.GetGuid(idOrdinal),
                  reader.IsDBNull(databaseIdOrdinal) ? (Int32?)null : reader.GetInt32(databaseIdOrdinal)
                )
              );
            }

            DatabaseManager.CheckSqlReaderForRemainingErrors(reader);
          }
        }
      );
      return runningGroups;
    }
    /// <summary>
    /// The returned count is the integer in the first column of the first result row, or 0 when the
    /// procedure returns no rows.
    /// </summary>
    public static int UpdateUnifiedGroups(
      IEnumerable<UnifiedGroupObjectEntry> unifiedGroups,
      int tenantId
    )
    {
      int updatedGroupsCount = 0;
      DatabaseManager.ExecuteCommand(
        DatabaseManager.DefaultCommandTimeout,
        "[dbo].[UpdateConnectedUnifiedGroupInfo]",
        sqlCmdManager =>
        {
          var command = sqlCmdManager.Create();
          command.Parameters.Add("@TenantID", SqlDbType.Int).Value = tenantId;
          command.Parameters
            .Add("@TableVariable", SqlDbType.Structured)
            .Value = unifiedGroups.CopyToTable();
          // The refresh time is taken in UTC at the moment the command is built, so every group in
          // the table gets the same timestamp.
          command.Parameters.Add("@LastRefresh", SqlDbType.DateTime).Value = DateTime.UtcNow;
          command.CommandType = CommandType.StoredProcedure;
          using (var sqlDataReader = command.ExecuteReader())
          {
            if (sqlDataReader.Read())
            {
              updatedGroupsCount = sqlDataReader.GetInt32(0);
            }
            DatabaseManager.CheckSqlReaderForRemainingErrors(sqlDataReader);
          }
        }
      );

      return updatedGroupsCount;
    }
    /// <summary>
    /// Same pattern as UpdateUnifiedGroups: the result is the first column of the first row, or 0
    /// when no row comes back.
    /// </summary>
    public static int UpdateMemberships(
      IEnumerable<SecurityGroupMemberships> securityGroups,
      int tenantId
    )
    {
      int updatedGroupsCount = 0;
      DatabaseManager.ExecuteCommand(
        DatabaseManager.DefaultCommandTimeout,
        "[dbo].[UpdateSecurityGroupMemberships]",
        sqlCmdManager =>
        {
          var command = sqlCmdManager.Create();
          command.Parameters.Add("@TenantID", SqlDbType.Int).Value = tenantId;
          command.Parameters
            .Add("@TableVariable", SqlDbType.Structured)
            .Value = securityGroups.CopyToTable();
          command.CommandType = CommandType.StoredProcedure;
          using (var sqlDataReader = command.ExecuteReader())
          {
            if (sqlDataReader.Read())
            {
              updatedGroupsCount = sqlDataReader.GetInt32(0);
            }
            DatabaseManager.CheckSqlReaderForRemainingErrors(sqlDataReader);
          }
        }
      );

      return updatedGroupsCount;
    }
    /// <summary>
    /// The ids are materialized into a list and handed to BatchInsert with a batch size of 1000.
    /// The callback then runs once per batch, with only that batch's rows in the table parameter.
    /// </summary>
    public static void UpdateSecurityGroups(IEnumerable<Guid> unifiedGroups, int tenantId)
    {
      DatabaseManager.BatchInsert(
        1000,
        unifiedGroups.Select(x => new { ID = x }).ToList(),
        "[dbo].[InsertOrUpdateConnectedSecurityGroups]",
        (sqlManager, batchData) =>
        {
          var command = sqlManager.Create();
          command.CommandType = CommandType.StoredProcedure;
          command.Parameters.AddWithValue("@TenantID", tenantId);
          // AddWithValue gets a DataTable here, so the parameter is sent as structured without an
          // explicit SqlDbType.
          command.Parameters.AddWithValue("@TableVariable", batchData.CopyToTable());
          command.ExecuteNonQuery();
        });
    }
    /// <summary>
    /// The result is the number of rows the procedure returns, not a value read from them; an empty
    /// result gives 0.
    /// </summary>
    public static int UpdateMicrosoftTeamChannels(IEnumerable<TeamsChannelTableEntry> channels, int tenantId)
    {
      int updatedTeamChannelsCount = 0;
      DatabaseManager.ExecuteCommand(
      DatabaseManager.DefaultCommandTimeout,
      "[dbo].[InsertOrUpdateMicrosoftTeamChannels]",
        SqlCmdManager =>
        {
          var command = SqlCmdManager.Create();
          command.Parameters.Add("@TableVariable", SqlDbType.Structured).Value = channels.CopyToTable();
          command.Parameters.Add("@TenantID", SqlDbType.Int).Value = tenantId;
          command.CommandType = CommandType.StoredProcedure;

          using (var sqlReader = command.ExecuteReader())
          {
            while (sqlReader.Read())
            {
              updatedTeamChannelsCount++;
            }

            DatabaseManager.CheckSqlReaderForRemainingErrors(sqlReader);
          }
        }
        );
      return updatedTeamChannelsCount;
    }

    [Obsolete("Ove podatke trenutno ne skupljamo")]
    public static int UpdateMicrosoftTeamSettings(IEnumerable<TeamsSettingsTableEntry> teams, int tenantId)
    {
      int updatedTeamSettingsCount = 0;
      DatabaseManager.ExecuteCommand(
      DatabaseManager.DefaultCommandTimeout,
      "[dbo].[InsertOrUpdateMicrosoftTeamSettings]",
        SqlCmdManager =>
        {
          var command = SqlCmdManager.Create();
          command.Parameters.Add("@TableVariable", SqlDbType.Structured).Value = teams.CopyToTable();
          command.Parameters.Add("@TenantID", SqlDbType.Int).Value = tenantId;
          command.CommandType = CommandType.StoredProcedure;

          using (var sqlReader = command.ExecuteReader())
          {
            while (sqlReader.Read())
            {
              updatedTeamSettingsCount++;
            }

            DatabaseManager.CheckSqlReaderForRemainingErrors(sqlReader);
          }
        }
        );
      return updatedTeamSettingsCount;
    }

    public static (int howMuchAdded, int howMuchRemoved, HashSet<int> groupsToUpdate) InsertOrDeleteGroupUsers(List<GroupMemberships> users, int tenantID, bool isOwner)
    {
      var results = (howMuchAdded: 0, howMuchRemoved: 0, groupsToUpdate: new HashSet<int>());
      DatabaseManager.ExecuteCommand(
        DatabaseManager.DefaultCommandTimeout,
        "[dbo].[InsertOrDeleteGroupMemberships]",
        SqlCmdManager =>
        {
          var command = SqlCmdManager.Create();
          command.Parameters.Add("@TableVariable", SqlDbType.Structured).Value = users.CopyToTable();
          command.Parameters.Add("@OwnerTable", SqlDbType.Bit).Value = isOwner;
          command.Parameters.Add("@TenantID", SqlDbType.Int).Value = tenantID;
          command.CommandType = CommandType.StoredProcedure;

          using (var sqlReader = command.ExecuteReader())
          {
            var groupWithAddedPeopleOrdinal = sqlReader.GetOrdinal("GroupsWithAddedMembers");
            var groupWithDeletedPeopleOrdinal = sqlReader.GetOrdinal("GroupsWithRemovedMembers");
            var addedMembersOrdinal = sqlReader.GetOrdinal("AddedMembersId");
            var deletedMembersOrdinal = sqlReader.GetOrdinal("DeletedMembersId");
            var groupsToUpdate = new HashSet<int>();
            var howMuchAdded = 0;
            var howMuchRemoved = 0;

            // Each row can carry a group with added members, a group with removed members, an
            // added member id and a deleted member id, and any of these may be null. For example,
            // rows (5, null, 11, null), (5, null, 12, null) and (null, 7, null, 20) give 2 added,
            // 1 removed and groups {5, 7}; the HashSet keeps group 5 once.
            while (sqlReader.Read())
            {
              if (!sqlReader.IsDBNull(groupWithAddedPeopleOrdinal))
              {
                groupsToUpdate.Add(sqlReader.GetInt32(groupWithAddedPeopleOrdinal));
              }

              if (!sqlReader.IsDBNull(groupWithDeletedPeopleOrdinal))
              {
                groupsToUpdate.Add(sqlReader.GetInt32(groupWithDeletedPeopleOrdinal));
              }

              if (!sqlReader.IsDBNull(addedMembersOrdinal))
              {
                howMuchAdded++;
              }

              if (!sqlReader.IsDBNull(deletedMembersOrdinal))
              {
                howMuchRemoved++;
              }
            }
            // The tuple is replaced only after every row has been read, so the method returns
            // zeros and an empty set when the procedure yields no rows.
            results = (howMuchAdded, howMuchRemoved, groupsToUpdate);
            DatabaseManager.CheckSqlReaderForRemainingErrors(sqlReader);
          }
        }
      );

      return results;
    }
    public static void EnsureGroupPrincipals(List<Principal> users, int tenantID)
    {
      // An empty list returns before any database call is made.
      if (!users.Any())
        return;
      // Principals go in batches of 1000, with one procedure call per batch.
      DatabaseManager.BatchInsert(
        1000,
        users,
        "[dbo].[EnsureGroupPrincipals]",
        (sqlCmdManager, batchData) =>
        {
          var command = sqlCmdManager.Create();
          command.Parameters.Add("@TableVariable", SqlDbType.Structured).Value = batchData.CopyToTable();
          command.Parameters.Add("@TenantID", SqlDbType.Int).Value = tenantID;
          command.CommandType = CommandType.StoredProcedure;
          command.ExecuteNonQuery();
        }
      );
    }

    public static void SetMultipleSecurityGroupSyncStatus(int tenantId, IEnumerable<Guid> groupIds, LastCrawlStatusEnum lastCrawlStatus, string errorMessage)
    {
      // Messages longer than 512 characters are cut to their first 512; a null or empty message is
      // passed on unchanged.
      if (!string.IsNullOrEmpty(errorMessage))
      {
        errorMessage = errorMessage.Length > 512 ? errorMessage.Substring(0, 512) : errorMessage;
      }

      DatabaseManager.ExecuteCommand(
        DatabaseManager.DefaultCommandTimeout,
        "[dbo].[SetMultipleSecurityGroupSyncStatus]",
        sqlManager =>
        {
          var command = sqlManager.Create();
          command.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
          command.Parameters.Add("@SecurityGroups", SqlDbType.Structured).Value = groupIds.Select(x => new { ID = x }).CopyToTable();
          // The sync status is always set to Idle, whatever crawl status is reported.
          command.Parameters.Add("@SyncStatus", SqlDbType.Int).Value = SyncStatusEnum.Idle;
          command.Parameters.Add("@LastRefresh", SqlDbType.DateTime).Value = DateTime.UtcNow;
          // The last successful sync time is set only when the crawl status is Success; any other
          // status sends null.
          command.Parameters.Add("@LastSuccessfulSyncExecutedOn", SqlDbType.DateTime).Value =
            lastCrawlStatus != LastCrawlStatusEnum.Success ? (DateTime?)null : DateTime.UtcNow;

          command.Parameters.Add("@CrawlStatus", SqlDbType.SmallInt).Value = lastCrawlStatus;
          command.Parameters.Add("@StatusReason", SqlDbType.NVarChar).Value = errorMessage;
          command.CommandType = CommandType.StoredProcedure;
          command.ExecuteNonQuery();
        });
    }

    private static void AddMultipleParameters<T>(List<T> list, SqlCommand cmd, string originalCommand)
    {
      string[] paramNames = new string[list.Count];
      for (int i = 0; i < list.Count; i++)
      {
        paramNames[i] = string.Format("@Parameter{0}", i);
        cmd.Parameters.AddWithValue(paramNames[i], list[i]);
      }

      cmd.CommandText = string.Format(originalCommand, string.Join(", ", paramNames));
    }
    public static List<int> GetSitesWithChangedOwnershipsFromGroups(int tenantId, IEnumerable<int> groupsWithChangedOwnerships)
    {
      // An empty input returns a new empty list without calling the database.
      if (!groupsWithChangedOwnerships.Any())
        return new List<int>();

      var sitesToUpdate = new List<int>();
      DatabaseManager.ExecuteCommand(
        DatabaseManager.DefaultCommandTimeout,
        "[dbo].[GetSiteCollectionsFromUnifiedGroupOwners]",
        SqlCmdManager =>
        {
          var command = SqlCmdManager.Create();
          command.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
          command.Parameters
             .Add("@OwnersIDs", SqlDbType.Structured)
             .Value = groupsWithChangedOwnerships.Select((x) => new { ID = x }).CopyToTable();

          command.CommandType = CommandType.StoredProcedure;
          using (var sqlReader = command.ExecuteReader())
          {
            var siteOrdinal = sqlReader.GetOrdinal("SiteID");
            while (sqlReader.Read())
            {
              // Rows with a null SiteID are skipped. Duplicate site ids are kept as returned.
              if (!sqlReader.IsDBNull(siteOrdinal))
              {
                sitesToUpdate.Add(sqlReader.GetInt32(siteOrdinal));
              }
            }
            DatabaseManager.CheckSqlReaderForRemainingErrors(sqlReader);
          }
        }
      );

      return sitesToUpdate;
    }
    /// <summary>
    /// Runs the procedure with no parameters and ignores any result.
    /// </summary>
    public static void CalculateFlatPointRoleAssignments()
    {
      DatabaseManager.ExecuteCommand(
        DatabaseManager.DefaultCommandTimeout,
        "[rbs].[CalculateFlatPointRoleAssignments]",
        SqlCmdManager =>
        {
          var command = SqlCmdManager.Create();
          command.CommandType = CommandType.StoredProcedure;
          command.ExecuteNonQuery();
        }
      );
    }

    public static void UpdateDeletedGroups(int tenantId, Base.Enums.SiteStateEnum deleteType, List<Guid> deletedGroups)
    {
      // An empty list of deleted groups returns without a database call.
      if (!deletedGroups.Any())
        return;
      DatabaseManager.ExecuteCommand(
        DatabaseManager.DefaultCommandTimeout,
        "[dbo].[UpdateDeletedSecurityGroupsAndMemberships]",
        sqlCmdManager =>
        {
          var command = sqlCmdManager.Create();
          command.CommandType = CommandType.StoredProcedure;
          command.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
          // The enum is passed through AddWithValue, so its SQL type is inferred from the value
          // instead of being declared.
          command.Parameters.AddWithValue("@DeletedState", deleteType);
          command.Parameters.Add("@GroupObjectIDs", SqlDbType.Structured).Value = deletedGroups.Select((x) => new { ID = x }).CopyToTable();
          command.ExecuteNonQuery();
        }
      );
    }
    /// <summary>
    /// Stores one external-user count for one connected site through a single procedure call.
    /// </summary>
    public static void UpdateNumberOfExternalUsersOnSite(int connectedSiteId, int numberOfExternalUsers)
    {
      DatabaseManager.ExecuteCommand(
        DatabaseManager.DefaultCommandTimeout,
        "[dbo].[UpdateConnectedSiteCollectionMetrics]",
        manager =>
        {
          var command = manager.Create();
          command.CommandType = CommandType.StoredProcedure;
          command.Parameters.AddWithValue("@ConnectedSiteID", connectedSiteId);
          command.Parameters.AddWithValue("@NumberOfExternalUsers", numberOfExternalUsers);
          command.ExecuteNonQuery();
        }
      );
    }
  }
}

/*
 * Wraps the worker's database calls for site collections, security groups, delta links, sync
 * status and tenant metrics in static methods. Every public and internal method that reaches the
 * database builds its command inside a DatabaseManager.ExecuteCommand callback. Any value read
 * there is copied into a local captured by the callback, and the method returns that local. The
 * plain site collection read and both merge procedures share readConnectedSiteCollections for row
 * mapping. InsertOrUpdateGroupDataLink stamps CreatedOn with the current UTC time, and
 * GetDeltaGroupDeltaLink compares that stamp against a 29-day cutoff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Models;
using MivaVex.SecurityManager.Base.Models.QueryParams;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using LastCrawlStatusEnum = MivaVex.SecurityManager.WorkerUtils.Database.Enum.LastCrawlStatusEnum;
using MivaVex.SecurityManager.WorkerUtils.Database;
using MivaVex.SecurityManager.AutoDiscoverWorker.Model;
using MivaVex.Standard.Reflection;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading.DeltaLinks;

namespace MivaVex.SecurityManager.AutoDiscoverWorker.Database
{
	public static class SqlHelper
	{
		/// <summary>
		/// Returns every ConnectedSiteCollections row for the tenant, mapped by
		/// readConnectedSiteCollections; result starts as null, so null comes back if the callback
		/// never assigns it, whereas the merge methods start from an empty list.
		/// </summary>
		public static List<ConnectedSiteCollectionEntry> GetConnectedSiteCollections(int tenantId)
		{
			var result = default(List<ConnectedSiteCollectionEntry>);
			var cmdText = SqlString.GetConnectedSiteCollections;
			DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, cmdText, sqlCmdManager =>
			{
				var cmd = sqlCmdManager.Create();
				cmd.Parameters.Add("@tenantId", SqlDbType.Int).Value = tenantId;
				result = readConnectedSiteCollections(cmd);
			});
			return result;
		}

		/// <summary>
		/// Sends all entries as one table-valued parameter to the procedure that merges on site
		/// GUID and returns the rows it selects back, mapped like a normal read. An empty input
		/// returns an empty list with no database call; the sequence is enumerated by Any and again
		/// by CopyToTable, so a lazy sequence is evaluated twice.
		/// </summary>
		public static List<ConnectedSiteCollectionEntry> InsertOrUpdateConnectedSiteCollections(
			IEnumerable<ConnectedSiteCollectionEntry> siteCollections)
		{
			var storedProcedureName = "[dbo].[InsertOrUpdateConnectedSiteCollectionsMergeOnGuid]";
			var result = new List<ConnectedSiteCollectionEntry>();

			if (!siteCollections.Any())
			{
				return result;
			}

			DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, storedProcedureName, sqlCmdManager =>
			{
				var cmd = sqlCmdManager.Create();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@TableVariable", SqlDbType.Structured).Value = siteCollections.CopyToTable();
				result = readConnectedSiteCollections(cmd);
			});
			return result;
		}

		/// <summary>
		/// Same flow as InsertOrUpdateConnectedSiteCollections; only the procedure differs, merging
		/// on Url instead of site GUID.
		/// </summary>
		public static List<ConnectedSiteCollectionEntry> InsertOrUpdateConnectedSiteCollectionsMergeOnUrl(
			IEnumerable<ConnectedSiteCollectionEntry> siteCollections)
		{
			var storedProcedureName = "[dbo].[InsertOrUpdateConnectedSiteCollectionsMergeOnUrl]";
			var result = new List<ConnectedSiteCollectionEntry>();

			if (!siteCollections.Any())
			{
				return result;
			}

			DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, storedProcedureName, sqlCmdManager =>
			{
				var cmd = sqlCmdManager.Create();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@TableVariable", SqlDbType.Structured).Value = siteCollections.CopyToTable();
				result = readConnectedSiteCollections(cmd);
			});
			return result;
		}

		/// <summary>
		/// Passes the tenant, site type, state to apply and the existingSiteIds table to
		/// MarkDeletedSite and returns the count the procedure selects; deletedState defaults to
		/// SiteStateEnum.Deleted.
		/// </summary>
		public static int MarkDeletedSites(int tenantId, int siteType, List<int> existingSiteIds,
			SiteStateEnum deletedState = SiteStateEnum.Deleted)
		{
			// A list for which IsNullOrEmpty holds returns 0 with no database call.
			if (existingSiteIds.IsNullOrEmpty())
			{
				return 0;
			}

			var sitesDeleted = 0;

			DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[MarkDeletedSite]", sqlCmdManager =>
			{
				var cmd = sqlCmdManager.Create();
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@TenantID", SqlDbType.Int).Value = tenantId;
				cmd.Parameters.Add("@SiteType", SqlDbType.Int).Value = siteType;
				cmd.Parameters.Add("@SiteState", SqlDbType.Int).Value = deletedState;
				cmd.Parameters.Add("@ExistingSiteIDs", SqlDbType.Structured).Value = existingSiteIds.CopyToTable();

				// A null or DBNull scalar leaves the count at 0; any other value must be a boxed
				// int for the cast to succeed.
				object o = cmd.ExecuteScalar();
				if (o != null && o != DBNull.Value)
				{
					sitesDeleted = (int)o;
				}
			});

			return sitesDeleted;
		}


		#region Helper Methods

		/// <summary>
		/// Maps each reader row to a ConnectedSiteCollectionEntry. Column ordinals are resolved by
		/// name once, before the loop, so every listed column must exist in the result set or
		/// GetOrdinal throws before any row is read.
		/// </summary>
		static List<ConnectedSiteCollectionEntry> readConnectedSiteCollections(SqlCommand cmd)
		{
			var result = new List<ConnectedSiteCollectionEntry>();

			using (var sqlReader = cmd.ExecuteReader())
			{
				var idIndex = sqlReader.GetOrdinal("ID");
				var tenantIdIndex = sqlReader.GetOrdinal("TenantID");
				var urlIndex = sqlReader.GetOrdinal("Url");
				var siteGuidIndex = sqlReader.GetOrdinal("SiteGuid");
				var nameIndex = sqlReader.GetOrdinal("Name");
				var stateIndex = sqlReader.GetOrdinal("State");
				var createdOnIndex = sqlReader.GetOrdinal("CreatedOn");
				var deletedOnIndex = sqlReader.GetOrdinal("DeletedOn");
				var siteOwnerPrincipalIdIndex = sqlReader.GetOrdinal("SiteOwnerPrincipalID");
				var templateIndex = sqlReader.GetOrdinal("Template");
				var storageWarningThresholdMBIndex = sqlReader.GetOrdinal("StorageWarningThresholdMB");
				var storageMaxThresholdMBIndex = sqlReader.GetOrdinal("StorageMaxThresholdMB");
				var externalSharingCapabilityIndex = sqlReader.GetOrdinal("ExternalSharingCapability");
				var siteTypeIndex = sqlReader.GetOrdinal("Type");

				while (sqlReader.Read())
				{
					// Nullable columns map to null; SiteOwnerPrincipalID is read as an int and
					// stored as its string form, ExternalSharingCapability is read as a 16-bit
					// value and widened to int, and a null Type becomes SiteTypeEnum.ClassicSite.
					var siteCollection = new ConnectedSiteCollectionEntry
					{
						Id = sqlReader.GetInt32(idIndex),
						TenantID = sqlReader.GetInt32(tenantIdIndex),
						Url = sqlReader.GetString(urlIndex),
						SiteGuid = sqlReader.IsDBNull(siteGuidIndex) ? default(Guid?) : sqlReader.GetGuid(siteGuidIndex),
						Name = sqlReader.IsDBNull(nameIndex) ? null : sqlReader.GetString(nameIndex),
						State = sqlReader.GetInt32(stateIndex),
						CreatedOn = sqlReader.IsDBNull(createdOnIndex) ? default(DateTime?) : sqlReader.GetDateTime(createdOnIndex),
						DeletedOn = sqlReader.IsDBNull(deletedOnIndex) ? default(DateTime?) : sqlReader.GetDateTime(deletedOnIndex),
						SiteOwnerPrincipalID = sqlReader.IsDBNull(siteOwnerPrincipalIdIndex) ? null : sqlReader.GetInt32(siteOwnerPrincipalIdIndex).ToString(),
						Template = sqlReader.IsDBNull(templateIndex) ? null : sqlReader.GetString(templateIndex),
						StorageWarningThresholdMB = sqlReader.IsDBNull(storageWarningThresholdMBIndex) ? (long?)null : sqlReader.GetInt64(storageWarningThresholdMBIndex),
						StorageMaxThresholdMB = sqlReader.IsDBNull(storageMaxThresholdMBIndex) ? (long?)null : sqlReader.GetInt64(storageMaxThresholdMBIndex),
						ExternalSharingCapability = sqlReader.IsDBNull(externalSharingCapabilityIndex) ? (int?)null : sqlReader.GetInt16(externalSharingCapabilityIndex),
						Type = sqlReader.IsDBNull(siteTypeIndex) ? (int)SiteTypeEnum.ClassicSite : sqlReader.GetInt32(siteTypeIndex),
					};

					result.Add(siteCollection);
				}

				// Called only after every row has been read.
				DatabaseManager.CheckSqlReaderForRemainingErrors(sqlReader);
			}

			return result;
		}

		#endregion Helper Methods

		/// <summary>
		/// Merges auto-discovered security groups through one table-valued parameter and returns
		/// the TenantID, GroupObjectID and IsDeleted rows that the procedure selects back.
		/// </summary>
		public static List<GroupWithChangedDeletedStatus> InsertOrUpdateConnectedSecurityGroups(IEnumerable<SecurityGroupEntry> groups)
		{
			var storedProcedureName = "[dbo].[InsertOrUpdateAutoDiscoveredSecurityGroups]";
			// Materialised once so the emptiness check, the Title replacement and CopyToTable all
			// work on the same objects.
			var securityGroupEntries = groups.ToList();

			if (!securityGroupEntries.Any())
			{
				return new List<GroupWithChangedDeletedStatus>();
			}

			var groupsWithChangedDeletedStatus = new List<GroupWithChangedDeletedStatus>();

			foreach (var x in securityGroupEntries)
			{
				// Null titles are replaced by empty strings on the caller's own objects, before
				// the table is built.
				x.Title = x.Title ?? string.Empty;
			}

			DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, storedProcedureName, sqlCmdManager =>
			{
				var cmd = sqlCmdManager.Create();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@TableVariable", SqlDbType.Structured).Value = securityGroupEntries.CopyToTable();

				using (var sqlReader = cmd.ExecuteReader())
				{
					while (sqlReader.Read())
					{
						// Columns are read by position, so the procedure must return TenantID,
						// GroupObjectID and IsDeleted in that order.
						groupsWithChangedDeletedStatus.Add(
							new GroupWithChangedDeletedStatus
							{
								TenantID = sqlReader.GetInt32(0),
								GroupObjectID = sqlReader.GetGuid(1),
								IsDeleted = sqlReader.GetBoolean(2)
							}
							);
					}

					DatabaseManager.CheckSqlReaderForRemainingErrors(sqlReader);
				}


			});

			return groupsWithChangedDeletedStatus;
		}

		/// <summary>
		/// Check if in the tenant there is data syncing in any process ( syncs/crawls )
		/// </summary>
		/// <param name="tenantId"></param>
		/// <returns></returns>
		public static bool ShouldRunAutodiscover(int tenantId)
		{
			bool shouldRun = false;

			DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[CheckIfCanRunAutodiscover]", sqlCmdManager =>
			{
				var cmd = sqlCmdManager.Create();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;

				// The first column of the first row is unboxed straight to bool.
				shouldRun = (bool)cmd.ExecuteScalar();


			});

			return shouldRun;
		}

		/// <summary>
		/// Records the end of an autodiscover run for the tenant with status Finished,
		/// IsEndOfWorker true and the given crawl status and reason, then returns the two
		/// timestamps it sent.
		/// </summary>
		internal static SyncStatusResult SetAutodiscoverSyncStatus(int tenantId, LastCrawlStatusEnum lastCrawlStatus,
			string statusReason)
		{
			//check length of statusReason param
			if (!string.IsNullOrEmpty(statusReason))
			{
				// Keeps at most 512 characters: a 600-character reason is cut to its first 512,
				// while null or empty passes through unchanged.
				statusReason = statusReason.Length > 512 ? statusReason.Substring(0, 512) : statusReason;
			}

			var lastSync = DateTime.UtcNow;
			// Set only on Success, from its own UtcNow read, so it can trail lastSync by a few
			// ticks; any other status sends null.
			var lastSuccessfulSync = lastCrawlStatus == LastCrawlStatusEnum.Success
				? DateTime.UtcNow
				: (DateTime?)null;

			DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[SetAutodiscoverSyncStatus]", sqlCmdManager =>
			{
				var cmd = sqlCmdManager.Create();
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
				cmd.Parameters.Add("@SyncStatus", SqlDbType.Int).Value = SyncStatusEnum.Finished;
				cmd.Parameters.Add("@LastRun", SqlDbType.DateTime).Value = lastSync;
				cmd.Parameters.Add("@LastSuccessfulSyncExecutedOn", SqlDbType.DateTime).Value = lastSuccessfulSync;
				cmd.Parameters.Add("@CrawlStatus", SqlDbType.SmallInt).Value = lastCrawlStatus;
				cmd.Parameters.Add("@StatusReason", SqlDbType.NVarChar).Value = statusReason;
				cmd.Parameters.Add("@IsEndOfWorker", SqlDbType.Bit).Value = true;

				cmd.ExecuteNonQuery();
			});

			return new SyncStatusResult
			{
				LastSync = lastSync,
				LastSuccessfulSync = lastSuccessfulSync
			};
		}

		public static void UpdateSitesTenantMetrics(int tenantId,
			int classicSites,
			int o365Groups,
			int o365GroupsWithoutTeams,
			int teamsGroups,
			int oneDrives,
			int privateChannelSiteCollections)
		{
			DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[InsertOrUpdateSitesTenantMetrics]", sqlManager =>
			{
				var cmd = sqlManager.Create();
				cmd.CommandType = CommandType.StoredProcedure;

				cmd.Parameters.Add("@TenantId", SqlDbType.Int).Value = tenantId;
				cmd.Parameters.Add("@ClassicSites", SqlDbType.Int).Value = classicSites;
				cmd.Parameters.Add("@O365Groups", SqlDbType.Int).Value = o365Groups;
				cmd.Parameters.Add("@O365GroupsWithoutTeams", SqlDbType.Int).Value = o365GroupsWithoutTeams;
				cmd.Parameters.Add("@Teams", SqlDbType.Int).Value = teamsGroups;
				cmd.Parameters.Add("@OneDrives", SqlDbType.Int).Value = oneDrives;
				cmd.Parameters.Add("@PrivateChannelSiteCollections", SqlDbType.Int).Value = privateChannelSiteCollections;

				cmd.ExecuteNonQuery();
			});
		}

		/// <summary>
		/// Returns the stored Groups delta link for the tenant, or null when no row exists or the
		/// link has passed the age cutoff.
		/// </summary>
		public static string GetDeltaGroupDeltaLink(int tenantId)
		{
			string link = null;
			DateTime? createdOn = null;

			const string queryText = "SELECT * FROM [dbo].[GrahpApiDeltaLinks] WHERE TenantId = @tenantId AND DeltaLinkType = @deltaLinkType";

			DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, queryText, sqlCmdManager =>
			{
				var cmd = sqlCmdManager.Create();
				cmd.Parameters.AddWithValue("@tenantId", tenantId);
				cmd.Parameters.AddWithValue("@deltaLinkType", DeltaLinkTypeEnum.Groups);

				using (SqlDataReader sqlReader = cmd.ExecuteReader())
				{
					// Only the first matching row is read.
					if (sqlReader.Read())
					{
						link = sqlReader.GetString(sqlReader.GetOrdinal("DeltaLink"));
						createdOn = sqlReader.GetDateTime(sqlReader.GetOrdinal("CreatedOn"));
					}

					DatabaseManager.CheckSqlReaderForRemainingErrors(sqlReader);
				}

			});

			if (!string.IsNullOrEmpty(link) && createdOn != null)
			{
				//Delta links should be refreshed if more than 30 days pass	//CreatedOn contains minutes, we set +29 to show the next day if having passed the 30th day
				if (createdOn.Value.AddDays(29) < DateTime.UtcNow)
				{
					link = null;
				}
			}

			return link;
		}

		/// <summary>
		/// Stores the Groups delta link with CreatedOn set to the current UTC time, the stamp
		/// GetDeltaGroupDeltaLink later checks against its cutoff.
		/// </summary>
		public static void InsertOrUpdateGroupDataLink(int tenantId, string deltaLink)
		{
			DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[InsertOrUpdateDeltaLink]", sqlCmdManager =>
			{
				var cmd = sqlCmdManager.Create();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.AddWithValue("@TenantId", tenantId);
				cmd.Parameters.AddWithValue("@DeltaLinkType", (int)DeltaLinkTypeEnum.Groups);
				cmd.Parameters.AddWithValue("@DeltaLink", deltaLink);
				cmd.Parameters.AddWithValue("@CreatedOn", DateTime.UtcNow);

				cmd.ExecuteNonQuery();
			});
		}

		/// <summary>
		/// Sends soft-deleted, hard-deleted and restored group IDs to one procedure as three
		/// table-valued parameters; all three lists must be non-null, since Any is called on each.
		/// </summary>
		public static void UpdateDeletedSecurityGroups(int tenantId, 
			List<Guid> softDeletedGroupsIds, 
			List<Guid> hardDeletedGroupsIds, 
			List<Guid> restoredGroupIds)
		{
			// The database call is skipped only when all three lists are empty; if any has items,
			// the empty ones are still passed through CopyToTable.
			if (!softDeletedGroupsIds.Any() && !hardDeletedGroupsIds.Any() && !restoredGroupIds.Any())
			{
				return;
			}

			DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[UpdateDeletedSecurityGroups]", sqlCmdManager =>
			{
				var cmd = sqlCmdManager.Create();
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.AddWithValue("@TenantId", tenantId);
				// Each Guid is wrapped in an anonymous object with a single Item property before
				// CopyToTable.
				cmd.Parameters.AddWithValue("@SoftDeletedGroupObjectIDs", softDeletedGroupsIds.Select(x => new
				{
					Item = x
				}).CopyToTable());
				cmd.Parameters.AddWithValue("@HardDeletedGroupObjectIDs", hardDeletedGroupsIds.Select(x => new
				{
					Item = x
				}).CopyToTable());
				cmd.Parameters.AddWithValue("@RestoredGroupObjectIDs", restoredGroupIds.Select(x => new
				{
					Item = x
				}).CopyToTable());

				cmd.ExecuteNonQuery();
			});
		}

        /// <summary>
        /// Writes the tenant's total storage figure, in megabytes, through one stored procedure
        /// call.
        /// </summary>
        public static void UpdateTenantTotalStorage(int tenantId, long totalStorageMB)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[UpdateTenantTotalStorage]", sqlCmdManager =>
            {
                var cmd = sqlCmdManager.Create();
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@TenantId", tenantId);
                cmd.Parameters.AddWithValue("@TotalStorageMB", totalStorageMB);

                cmd.ExecuteNonQuery();
            });
        }
        
    }

    /// <summary>
    /// Carries the LastRun and LastSuccessfulSync values that SetAutodiscoverSyncStatus sent to the
    /// database.
    /// </summary>
    class SyncStatusResult
	{
		public DateTime LastSync { get; set; }
		public DateTime? LastSuccessfulSync { get; set; }
	}
}

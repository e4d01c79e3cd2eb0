/*
 * Stores the crawl results of one connected site collection in SQL Server and records that site's
 * sync status, timestamps and metrics. Each instance is bound to a single site row ID, which every
 * statement uses to scope what it deletes, inserts or updates. ClearSiteCrawlRepo empties that
 * site's rows in the Crawl staging tables, and the Insert methods load crawled entries through
 * stored procedures that take a table parameter. ExecuteSync runs [Crawl].[SyncSiteToDbo] and then
 * refreshes the site's IDs, owner, storage and hub data. State shared across calls is a lazily
 * loaded tenant ID, the summed time spent in inserts, and the duration of the last ExecuteSync.
 */
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces;
using MivaVex.SecurityManager.Business.SharePoint.SnapshotLoading;
using MivaVex.SecurityManager.SharePointWorker.Model;
using MivaVex.Standard.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using MivaVex.SecurityManager.WorkerUtils.Database;
using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
using MivaVex.Standard.Reflection;

namespace MivaVex.SecurityManager.SharePointWorker.Database
{
    /// <summary>
    /// No method opens a connection itself: every statement goes through
    /// DatabaseManager.ExecuteCommand or BatchInsert, with a callback that builds the SqlCommand
    /// from the manager it is given.
    /// </summary>
    public class CrawlerRepo: ICrawlerRepoHelper
    {
        /// <summary>
        /// Primary key of the dbo.ConnectedSiteCollections row this instance works on; it is set
        /// once in the constructor and passed to the procedures and queries as the site filter.
        /// </summary>
        private readonly int _connectedScDbId;
        /// <summary>
        /// Running total, in seconds, of the wall-clock time of the Insert calls on this instance;
        /// nothing resets it, so repeated Insert calls are all summed.
        /// </summary>
        private double _insertDuration;
        /// <summary>
        /// Cached tenant ID of the site; it stays null until the TenantID getter first reads it
        /// from the database.
        /// </summary>
        private int? _tenantID;
        /// <summary>
        /// Wall-clock time of the last ExecuteSync call, exposed through Values; it stays
        /// TimeSpan.Zero until ExecuteSync completes once.
        /// </summary>
        private TimeSpan _syncDuration;

        /// <summary>
        /// Returns the newest Analytics.SiteStorage row for this site. The row is matched through
        /// the site's SiteGuid in ConnectedSiteCollections, and the highest DateID wins, so when
        /// rows exist for two DateIDs only the larger one comes back.
        /// </summary>
        private static readonly String LastSiteStorageSQL = @"
                SELECT TOP 1
                    ss.*
                FROM
                    Analytics.SiteStorage ss
                    JOIN dbo.ConnectedSiteCollections csc ON ss.SiteGuid = csc.SiteGuid
                WHERE
                    csc.ID = @SiteID
                ORDER BY
                    DateID DESC";

        /// <summary>
        /// Only stores the site ID; no database call happens until a method is invoked.
        /// </summary>
        public CrawlerRepo(int connectedScDbId)
        {
            _connectedScDbId = connectedScDbId;
            _insertDuration = 0;
        }

        /// <summary>
        /// Deletes this site's rows from the ten Crawl staging tables, so rows from an earlier
        /// crawl do not mix with the entries the Insert methods load afterwards.
        /// </summary>
        public void ClearSiteCrawlRepo()
        {
            List<string> tables = new List<string>
            {
                @"[Crawl].[SharePointObjects]",
                @"[Crawl].[SharePointSharingLinks]",
                @"[Crawl].[SharePointSiteAdministrators]",
                @"[Crawl].[SharePointSiteGroupMembers]",
                @"[Crawl].[SharePointSiteGroupSettings]",
                @"[Crawl].[SharePointSitePendingAccessRequests]",
                @"[Crawl].[SharePointSitePrincipals]",
                @"[Crawl].[SharePointSiteRoleAssignments]",
                @"[Crawl].[SharePointSiteRoles]",
                @"[Crawl].[MicrosoftTeamsPrivateChannels]"
            };

            // Each table is cleared by its own command, so a failure on one table leaves the
            // tables after it in the list untouched.
            foreach (string table in tables)
            {
                // The T-SQL loops: it deletes at most 50,000 rows and jumps back to the label
                // while @@ROWCOUNT shows that rows were removed. For 120,000 matching rows that
                // means passes of 50,000, 50,000 and 20,000, then a final pass of 0 that ends the
                // loop. The table name comes from the fixed list above and the site ID is an int,
                // so both are interpolated into the text.
                DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, $@"
                        delete_more:
                        DELETE TOP (50000) FROM {table}
                        WHERE {table}.[ConnectedSiteID] = {_connectedScDbId}
                        IF @@ROWCOUNT > 0 GOTO delete_more", sqlManager =>
                                {
                                    // The command text was already handed to ExecuteCommand, so
                                    // Create only has to yield the command to run.
                                    var curSql = sqlManager.Create();
                                    curSql.ExecuteNonQuery();
                                });
            }
        }

        public void InsertSharePointObjects(IEnumerable<ISharePointObjectCrawlerEntries> sharePointObjects)
        {
            // Longest name kept; longer names are shortened before any rows are sent.
            var maxNameLenght = 255;
            Stopwatch watch = Stopwatch.StartNew();
            // ToList enumerates the caller's sequence once, and the list holds the same entry
            // objects the caller has.
            List<ISharePointObjectCrawlerEntries> sharePointObjectsList = sharePointObjects.ToList();
            // Changes the entries in place: a 300-character name goes through Truncate with 255, a
            // name of 255 or fewer characters is kept, and a null name stays null because the
            // null-conditional comparison is false.
            sharePointObjectsList.ForEach(x => x.Name = x.Name?.Length > maxNameLenght ? x.Name.Truncate(maxNameLenght) : x.Name);
            // Column names for the table parameter come from the interface's own properties.
            // Type.GetProperties on an interface does not return properties inherited from other
            // interfaces, so those never become columns.
            List<String> propertiesList = typeof(ISharePointObjectCrawlerEntries).GetProperties().Select(x => x.Name).ToList();
            // Rows go to BatchInsert with a batch size of 1000. For each batch, the callback runs
            // the procedure once with the site ID and that batch copied into @TableVariable.
            DatabaseManager.BatchInsert(1000, sharePointObjectsList, @"[Crawl].[InsertSharePointObjects]", (sqlManager, batchData) =>
            {
                var curSql = sqlManager.Create();
                curSql.CommandType = CommandType.StoredProcedure;
                curSql.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                curSql.Parameters.AddWithValue("@TableVariable", batchData.CopyToTable(propertiesList));
                curSql.ExecuteNonQuery();
            });
            // If an exception escapes BatchInsert, the stop and the addition below are skipped, so
            // a failed insert adds nothing to InsertDuration.
            watch.Stop();
            _insertDuration += watch.Elapsed.TotalSeconds;
        }

        public void InsertSharingLinks(IEnumerable<ISharePointSharingLinksCrawlerEntries> sharingLinks)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<ISharePointSharingLinksCrawlerEntries> sharingLinksList = sharingLinks.ToList();
            // This uses the same column scheme as the other inserts: one column per property
            // declared directly on the entry interface.
            List<String> propertiesList = typeof(ISharePointSharingLinksCrawlerEntries).GetProperties().Select(x => x.Name).ToList();
            // The sharing-link rows for this site go to their procedure in batches of 1000, and
            // each batch carries the site ID.
            DatabaseManager.BatchInsert(1000, sharingLinksList, @"[Crawl].[InsertSharePointSharingLinks]", (sqlManager, batchData) =>
                    {
                        var curSql = sqlManager.Create();
                        curSql.CommandType = CommandType.StoredProcedure;
                        curSql.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                        curSql.Parameters.AddWithValue("@TableVariable", batchData.CopyToTable(propertiesList));
                        curSql.ExecuteNonQuery();
                    });
            watch.Stop();
            _insertDuration += watch.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// Loads the pending access requests gathered from the site's webs through
        /// [Crawl].[InsertPendingAccessRequests], with the same timing and batching as the other
        /// inserts.
        /// </summary>
        public void InsertAccessRequests(IEnumerable<ISharePointObjectPendingAccessRequestCrawlerEntry> allWebsAccessRequestsForSite)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<ISharePointObjectPendingAccessRequestCrawlerEntry> allWebsAccessRequestsForSiteList = allWebsAccessRequestsForSite.ToList();
            List<String> propertiesList = typeof(ISharePointObjectPendingAccessRequestCrawlerEntry).GetProperties().Select(x => x.Name).ToList();
            DatabaseManager.BatchInsert(1000, allWebsAccessRequestsForSiteList, @"[Crawl].[InsertPendingAccessRequests]", (sqlManager, batchData) =>
            {
                var curSql = sqlManager.Create();
                curSql.CommandType = CommandType.StoredProcedure;
                curSql.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                curSql.Parameters.AddWithValue("@TableVariable", batchData.CopyToTable(propertiesList));
                curSql.ExecuteNonQuery();
            });

            watch.Stop();
            _insertDuration += watch.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// Follows the same pattern for site collection administrators, which are sent to
        /// [Crawl].[InsertSharePointAdmins].
        /// </summary>
        public void InsertSiteCollectionAdministrators(IEnumerable<ISiteAdministratorsCrawlerEntry> administrators)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<ISiteAdministratorsCrawlerEntry> administratorsList = administrators.ToList();
            List<String> propertiesList = typeof(ISiteAdministratorsCrawlerEntry).GetProperties().Select(x => x.Name).ToList();
            DatabaseManager.BatchInsert(1000, administratorsList, @"[Crawl].[InsertSharePointAdmins]", (sqlManager, batchData) =>
            {
                var curSql = sqlManager.Create();
                curSql.CommandType = CommandType.StoredProcedure;
                curSql.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                curSql.Parameters.AddWithValue("@TableVariable", batchData.CopyToTable(propertiesList));
                curSql.ExecuteNonQuery();
            });
            watch.Stop();
            _insertDuration += watch.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// Follows the same pattern for the site's principals, which are sent to
        /// [Crawl].[InsertSitePrincipals].
        /// </summary>
        public void InsertSiteCollectionPrincipals(IEnumerable<ISitePrincipalCrawlerEntry> siteUsers)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<ISitePrincipalCrawlerEntry> siteUsersList = siteUsers.ToList();
            List<String> propertiesList = typeof(ISitePrincipalCrawlerEntry).GetProperties().Select(x => x.Name).ToList();
            DatabaseManager.BatchInsert(1000, siteUsersList, @"[Crawl].[InsertSitePrincipals]", (sqlManager, batchData) =>
            {
                var curSql = sqlManager.Create();
                curSql.CommandType = CommandType.StoredProcedure;
                curSql.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                curSql.Parameters.AddWithValue("@TableVariable", batchData.CopyToTable(propertiesList));
                curSql.ExecuteNonQuery();
            });
            watch.Stop();
            _insertDuration += watch.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// Role definitions are written through [Crawl].[InsertRoleProperties]; the columns are the
        /// properties of ISharePointRoleCrawlerEntry.
        /// </summary>
        public void InsertSiteRoleDefinitions(IEnumerable<ISharePointRoleCrawlerEntry> roles)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<ISharePointRoleCrawlerEntry> rolesList = roles.ToList();
            List<String> propertiesList = typeof(ISharePointRoleCrawlerEntry).GetProperties().Select(x => x.Name).ToList();
            DatabaseManager.BatchInsert(1000, rolesList, @"[Crawl].[InsertRoleProperties]", (sqlManager, batchData) =>
            {
                var curSql = sqlManager.Create();
                curSql.CommandType = CommandType.StoredProcedure;
                curSql.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                curSql.Parameters.AddWithValue("@TableVariable", batchData.CopyToTable(propertiesList));
                curSql.ExecuteNonQuery();
            });
            watch.Stop();
            _insertDuration += watch.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// Role assignments go to [Crawl].[InsertRoleAssignments], scoped by this site's ID.
        /// </summary>
        public void InsertRoleAssignments(IEnumerable<ISharePointSiteRoleAssignmentsCrawlerEntry> roleAssignments)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<ISharePointSiteRoleAssignmentsCrawlerEntry> roleAssignmentsList = roleAssignments.ToList();
            List<String> propertiesList = typeof(ISharePointSiteRoleAssignmentsCrawlerEntry).GetProperties().Select(x => x.Name).ToList();
            DatabaseManager.BatchInsert(1000, roleAssignmentsList, @"[Crawl].[InsertRoleAssignments]", (sqlManager, batchData) =>
            {
                var curSql = sqlManager.Create();
                curSql.CommandType = CommandType.StoredProcedure;
                curSql.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                curSql.Parameters.AddWithValue("@TableVariable", batchData.CopyToTable(propertiesList));
                curSql.ExecuteNonQuery();
            });
            watch.Stop();
            _insertDuration += watch.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// Group settings go to [Crawl].[InsertSiteGroupSettings], in batches of 1000.
        /// </summary>
        public void InsertGroupSettings(IEnumerable<IGroupSettingsCrawlerEntry> groupSettings)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<IGroupSettingsCrawlerEntry> groupSettingsList = groupSettings.ToList();
            List<String> propertiesList = typeof(IGroupSettingsCrawlerEntry).GetProperties().Select(x => x.Name).ToList();
            DatabaseManager.BatchInsert(1000, groupSettingsList, @"[Crawl].[InsertSiteGroupSettings]", (sqlManager, batchData) =>
            {
                var curSql = sqlManager.Create();
                curSql.CommandType = CommandType.StoredProcedure;
                curSql.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                curSql.Parameters.AddWithValue("@TableVariable", batchData.CopyToTable(propertiesList));
                curSql.ExecuteNonQuery();
            });
            watch.Stop();
            _insertDuration += watch.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// Group members go to [Crawl].[InsertSiteGroupMembers]; the columns come from
        /// ISiteGroupMembers.
        /// </summary>
        public void InsertGroupMembers(IEnumerable<ISiteGroupMembers> groupMembers)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<ISiteGroupMembers> groupMembersList = groupMembers.ToList();
            List<String> propertiesList = typeof(ISiteGroupMembers).GetProperties().Select(x => x.Name).ToList();
            DatabaseManager.BatchInsert(1000, groupMembersList, @"[Crawl].[InsertSiteGroupMembers]", (sqlManager, batchData) =>
            {
                var curSql = sqlManager.Create();
                curSql.CommandType = CommandType.StoredProcedure;
                curSql.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                curSql.Parameters.AddWithValue("@TableVariable", batchData.CopyToTable(propertiesList));
                curSql.ExecuteNonQuery();
            });
            watch.Stop();
            _insertDuration += watch.Elapsed.TotalSeconds;
        }

        public void InsertSecurityGroups(IEnumerable<IConnectedSecurityGroupCrawlerEntry> securityGroups)
        {
            Stopwatch watch = Stopwatch.StartNew();
            List<IConnectedSecurityGroupCrawlerEntry> securityGroupsList = securityGroups.ToList();
            List<String> propertiesList = typeof(IConnectedSecurityGroupCrawlerEntry).GetProperties().Select(x => x.Name).ToList();

            DatabaseManager.BatchInsert(1000, securityGroupsList, @"[dbo].[InsertOrUpdateConnectedSecurityGroups]", (sqlManager, batchData) =>
            {
                var curSql = sqlManager.Create();
                curSql.CommandType = CommandType.StoredProcedure;
                // Reading TenantID may run a lookup query the first time; later reads reuse the
                // cached value.
                curSql.Parameters.AddWithValue("@TenantID", TenantID);
                curSql.Parameters.AddWithValue("@TableVariable", batchData.CopyToTable(propertiesList));
                curSql.ExecuteNonQuery();
            });
            watch.Stop();
            _insertDuration += watch.Elapsed.TotalSeconds;
        }

        public void InsertPrivateChannels(IEnumerable<IPrivateChannelCrawlerEntry> privateChannels)
        {
            // Any and the ToList below each enumerate the source, so a lazily computed sequence is
            // evaluated twice when it has items. An empty sequence returns before timing starts.
            if (!privateChannels.Any())
            {
                return;
            }

            Stopwatch watch = Stopwatch.StartNew();
            List<IPrivateChannelCrawlerEntry> privateChannelsList = privateChannels.ToList();
            List<String> propertiesList = typeof(IPrivateChannelCrawlerEntry).GetProperties().Select(x => x.Name).ToList();
            DatabaseManager.BatchInsert(1000, privateChannelsList, @"[Crawl].[InsertPrivateChannels]", (sqlManager, batchData) =>
            {
                var curSql = sqlManager.Create();
                curSql.CommandType = CommandType.StoredProcedure;
                curSql.Parameters.AddWithValue("@TableVariable", batchData.CopyToTable(propertiesList));
                curSql.ExecuteNonQuery();
            });
            watch.Stop();
            _insertDuration += watch.Elapsed.TotalSeconds;
        }

        public void SetSiteCollectionCrawlStarted()
        {
            // Marks the site as crawling. No refresh time or reason is passed, so crawl status Ok
            // and an end-of-worker flag of false are sent.
            setSitecollectionSyncStatus(SyncStatusEnum.CrawlStarted);
        }

        public void SetSiteCollectionCrawlEnded(string reasonMessage = null)
        {
            // Any non-null reasonMessage marks the crawl as Failed, while null means Ok. In both
            // cases the refresh time is the current UTC time and the end-of-worker flag is true.
            setSitecollectionSyncStatus(SyncStatusEnum.CrawlEnded, DateTime.UtcNow, reasonMessage, crawlStatus: reasonMessage != null ? LastCrawlStatusEnum.Failed : LastCrawlStatusEnum.Ok, isEndOfWorker: true);
        }

        /// <summary>
        /// Sends sync status, refresh time, reason, crawl result and the end-of-worker flag for
        /// this site in one procedure call. An omitted refresh time is sent as DBNull.Value.
        /// </summary>
        private void setSitecollectionSyncStatus(SyncStatusEnum syncStatus, DateTime? lastRefresh = null, string reasonMessage = null, LastCrawlStatusEnum crawlStatus = LastCrawlStatusEnum.Ok, bool isEndOfWorker = false)
        {
            // A reason longer than 512 characters is cut to its first 512, so a 600-character
            // message loses its last 88 characters; null passes through unchanged.
            if (!string.IsNullOrEmpty(reasonMessage))
            {
                reasonMessage = reasonMessage.Length > 512 ? reasonMessage.Substring(0, 512) : reasonMessage;
            }
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, @"[dbo].[SetSiteCollectionSyncStatus]", manager =>
            {
                SqlCommand command = manager.Create();
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@SiteCollectionId", _connectedScDbId);
                command.Parameters.AddWithValue("@SyncStatus", (int)syncStatus);
                command.Parameters.AddWithValue("@LastRefresh", (object) lastRefresh ?? DBNull.Value);
                command.Parameters.AddWithValue("@StatusReason", reasonMessage);
                command.Parameters.AddWithValue("@CrawlStatus", crawlStatus);
                command.Parameters.AddWithValue("@IsEndOfWorker", isEndOfWorker);
                command.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// Loads the site's tenant ID on first read and keeps it in _tenantID for the lifetime of
        /// the instance, so only the first read queries the database.
        /// </summary>
        private int TenantID
        {
            get
            {
                if (_tenantID.HasValue)
                {
                    return _tenantID.Value;
                }

                DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, $"SELECT [TenantID] FROM [dbo].[ConnectedSiteCollections] WITH (NOLOCK) WHERE ID = ${_connectedScDbId}", manager =>
                {
                    SqlCommand command = manager.Create();
                    // The value is stored in the field, which the getter returns after
                    // ExecuteCommand completes.
                    _tenantID = (int)command.ExecuteScalar();
                });

                return _tenantID.Value;
            }
        }

        /// <summary>
        /// Seconds summed over the Insert calls on this instance; for example, inserts taking 1.2 s
        /// and 0.8 s report 2.0.
        /// </summary>
        public double InsertDuration => _insertDuration;

        /// <summary>
        /// Runs [Crawl].[SyncSiteToDbo] for this site and then updates the site's row and related
        /// rows from siteInfo. It returns the ID produced by the second procedure, or 0 when that
        /// procedure yields null or DBNull.
        /// </summary>
        public int ExecuteSync(ISharePointSiteInfo siteInfo)
        {
            DateTime startTime = DateTime.UtcNow;
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, $"[Crawl].[SyncSiteToDbo]", (manager) =>
            {
                SqlCommand command = manager.Create();
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                // Reading TenantID here loads _tenantID, and every later step in this method reads
                // the field directly. This call must therefore come first, or those steps would
                // send a null tenant.
                command.Parameters.AddWithValue("@TenantID", TenantID);
                command.ExecuteNonQuery();
            });

            int dbId = 0;
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, $"[dbo].[UpdateConnectedSiteCollectionSiteAndRootWebID]", (manager) =>
            {
                SqlCommand command = manager.Create();
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@TenantDbId", _tenantID);
                command.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                // The current UTC date is formatted as yyyyMMdd and parsed into an eight-digit
                // integer whose digits read year, month and day.
                command.Parameters.AddWithValue("@DateID", int.Parse(DateTime.UtcNow.ToString("yyyyMMdd")));
                command.Parameters.AddWithValue("@SiteSPID", siteInfo.SiteID);
                command.Parameters.AddWithValue("@RootWebSPID", siteInfo.RootWebId);

                // Only one owner identifier is sent: the numeric OwnerID when it is present,
                // otherwise the login name.
                if (siteInfo.OwnerID.HasValue)
                {
                    command.Parameters.AddWithValue("@OwnerID", siteInfo.OwnerID);
                }
                else
                {
                    command.Parameters.AddWithValue("@OwnerLoginName", siteInfo.OwnerLoginName);
                }

                if (siteInfo.StorageUsed.HasValue)
                {
                    // StorageUsed is divided twice by 1024 as a decimal, so fractional megabytes
                    // are kept: 1,572,864 becomes 1.5. When StorageUsed is null, the parameter is
                    // omitted entirely.
                    command.Parameters.AddWithValue("@StorageUsedMB", (decimal)siteInfo.StorageUsed.Value / 1024 / 1024);
                }

                if (siteInfo.State.HasValue)
                {
                    command.Parameters.AddWithValue("@State", siteInfo.State);
                }

                command.Parameters.AddWithValue("@IsHubSite", siteInfo.IsHubSite);
                command.Parameters.AddWithValue("@HubSiteGUID", siteInfo.HubSiteId);
                command.Parameters.AddWithValue("@HubTitle", siteInfo.HubTitle);

                // dbId stays 0 if the procedure returns no row or a NULL value.
                object scalar = command.ExecuteScalar();
                if (scalar != DBNull.Value && scalar != null)
                {
                    dbId = (int)scalar;
                }
            });

            // Group state is copied only when the site has both a State and a GroupId, and only
            // onto this tenant's rows for that group whose State is currently 1; rows in any other
            // state are left alone.
            if (siteInfo.State != null)
            {
                if (siteInfo.GroupId != null)
                {
                    // This command and the ModifiedOn update below pass a timeout of 1000 instead
                    // of DefaultCommandTimeout.
                    DatabaseManager.ExecuteCommand(1000, @"
                    UPDATE
                        csg
                    SET
                        csg.State = @state
                    FROM
                        ConnectedSecurityGroups csg
                    WHERE
                        csg.TenantID = @tenantId AND csg.GroupObjectID = @groupId AND csg.State = 1", sqlManager =>
                     {
                         SqlCommand stateCMD = sqlManager.Create();
                         stateCMD.Parameters.AddWithValue("@state", siteInfo.State);
                         stateCMD.Parameters.AddWithValue("@tenantId", _tenantID);
                         stateCMD.Parameters.AddWithValue("@groupId", siteInfo.GroupId);
                         stateCMD.ExecuteNonQuery();
                     });
                }
            }

            // Records the site's associated owner group as its default owner. The object is cast
            // to ClientPrincipal, so an object of any other type throws InvalidCastException here.
            if (siteInfo.AssociatedClientOwnerGroup != null)
            {
                DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, $"dbo.[InsertOrUpdateDefaultSiteOwner]", (sqlManager) =>
                {
                    SqlCommand defaultSiteOwnerCMD = sqlManager.Create();
                    defaultSiteOwnerCMD.CommandType = CommandType.StoredProcedure;
                    defaultSiteOwnerCMD.Parameters.AddWithValue("@TenantID", _tenantID);
                    defaultSiteOwnerCMD.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                    defaultSiteOwnerCMD.Parameters.AddWithValue("@PrincipalName", ((ClientPrincipal)siteInfo.AssociatedClientOwnerGroup).LoginName);
                    defaultSiteOwnerCMD.ExecuteNonQuery();
                });
            }

            // Copies the root web's LastUpdated into the site's ModifiedOn. Because of the inner
            // join, nothing changes when the site has no matching root web object row.
            DatabaseManager.ExecuteCommand(1000, @"
                    UPDATE
                        sc
                    SET
                        sc.ModifiedOn = rootWeb.LastUpdated
                    FROM
                        ConnectedSiteCollections sc
                        INNER JOIN SharePointSiteObjects rootWeb ON rootWeb.ID = sc.RootWebSPObjectID
                    WHERE
                        sc.ID = @siteID", sqlManager =>
                                {
                                    SqlCommand updateOnCmd = sqlManager.Create();
                                    updateOnCmd.Parameters.AddWithValue("@siteID", _connectedScDbId);
                                    updateOnCmd.ExecuteNonQuery();
                                });

            // The duration is measured with DateTime.UtcNow from the start of the method, so it
            // covers every command above. If one of them throws, the previous value is kept.
            _syncDuration = DateTime.UtcNow - startTime;
            return dbId;
        }

        /// <summary>
        /// Formats the last sync duration with the general short pattern; for example, 65.5 seconds
        /// gives 0:01:05.5.
        /// </summary>
        public IEnumerable<string> Values => new List<string>() { _syncDuration.ToString("g") };

        /// <summary>
        /// Stamps the current UTC time on the site's row. The method does no success check itself;
        /// successful runs are recorded separately by SetLastSuccessfulSyncExecutedOn.
        /// </summary>
        public void SetLastSyncExecutedOn()
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, $"UPDATE dbo.ConnectedSiteCollections SET LastSyncExecutedOn = @LastSyncExecutedOn WHERE ID = @Id", manager =>
            {
                SqlCommand command = manager.Create();
                command.Parameters.AddWithValue("@Id", _connectedScDbId);
                command.Parameters.AddWithValue("@LastSyncExecutedOn", DateTime.UtcNow);
                command.ExecuteNonQuery();
            });


        }

        /// <summary>
        /// Writes the current UTC time into the success column only, leaving LastSyncExecutedOn as
        /// it is.
        /// </summary>
        public void SetLastSuccessfulSyncExecutedOn()
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, $"UPDATE dbo.ConnectedSiteCollections SET LastSuccessfulSyncExecutedOn = @LastSuccessfulSyncExecutedOn WHERE ID = @Id", manager =>
            {
                SqlCommand command = manager.Create();
                command.Parameters.AddWithValue("@Id", _connectedScDbId);
                command.Parameters.AddWithValue("@LastSuccessfulSyncExecutedOn", DateTime.UtcNow);
                command.ExecuteNonQuery();
            });


        }

        /// <summary>
        /// Records the current UTC time and writes the given value unchanged into
        /// LastCrawlDurationSeconds.
        /// </summary>
        public void SetLastFullSyncExecutedOn(double fullSyncDuration)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, $"UPDATE dbo.ConnectedSiteCollections SET LastFullSyncExecutedOn = @LastFullSyncExecutedOn, LastCrawlDurationSeconds = @LastCrawlDurationSeconds WHERE ID = @Id", manager =>
            {
                SqlCommand command = manager.Create();
                command.Parameters.AddWithValue("@Id", _connectedScDbId);
                command.Parameters.AddWithValue("@LastFullSyncExecutedOn", DateTime.UtcNow);
                command.Parameters.AddWithValue("@LastCrawlDurationSeconds", fullSyncDuration);
                command.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// Sets only the SyncStatus column with a direct UPDATE, unlike
        /// setSitecollectionSyncStatus, which goes through a procedure along with a reason, crawl
        /// status and end-of-worker flag.
        /// </summary>
        public void SetSiteSyncStatus(SyncStatusEnum syncStatus)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, $"UPDATE dbo.ConnectedSiteCollections SET SyncStatus = @SyncStatus WHERE ID = @Id", manager =>
            {
                SqlCommand command = manager.Create();
                command.Parameters.AddWithValue("@Id", _connectedScDbId);
                command.Parameters.AddWithValue("@SyncStatus", syncStatus);
                command.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// Reads the newest storage row for this site and passes it back as a one-row table to
        /// [Analytics].[InsertOrUpdateSiteStorage]. When no stored row exists, nothing is written.
        /// </summary>
        public void UpdateSiteStorageAnalytics()
        {
            SiteStorage lastSiteStorage = null;
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, LastSiteStorageSQL, manager =>
            {
                SqlCommand command = manager.Create();
                command.Parameters.AddWithValue("@SiteID", _connectedScDbId);

                using (SqlDataReader queryResult = command.ExecuteReader())
                {
                    // Ordinals are resolved from the result schema before Read, so they are
                    // available even when no row comes back.
                    var tenantIDOrdinal = queryResult.GetOrdinal("TenantID");
                    var siteGuidOrdinal = queryResult.GetOrdinal("SiteGuid");
                    var dateIdOrdinal = queryResult.GetOrdinal("DateID");
                    var storageOrdinal = queryResult.GetOrdinal("StorageInMb");

                    // TOP 1 yields at most one row, so a single Read is enough.
                    if (queryResult.Read())
                    {
                        lastSiteStorage = new SiteStorage
                        {
                            TenantID = queryResult.GetInt32(tenantIDOrdinal),
                            DateID = queryResult.GetInt32(dateIdOrdinal),
                            SiteGuid = queryResult.GetGuid(siteGuidOrdinal),
                            StorageInMb = queryResult.GetInt64(storageOrdinal)
                        };
                    }

                    DatabaseManager.CheckSqlReaderForRemainingErrors(queryResult);
                }
            });

            if (lastSiteStorage != null)
            {
                DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, $"[Analytics].[InsertOrUpdateSiteStorage]", (manager) =>
                {
                    SqlCommand command = manager.Create();
                    command.CommandType = CommandType.StoredProcedure;
                    List<SiteStorage> siteStorageCollection = new List<SiteStorage> { lastSiteStorage };
                    command.Parameters.AddWithValue("@SiteStorage", siteStorageCollection.CopyToTable());
                    command.ExecuteNonQuery();
                });
            }
        }

        /// <summary>
        /// Sends the given count to the metrics procedure for this site; zero is passed through
        /// like any other value.
        /// </summary>
        public void UpdateNumberOfExternalUsersOnSite(int numberOfExternalUsers)
        {
            DatabaseManager.ExecuteCommand(DatabaseManager.DefaultCommandTimeout, "[dbo].[UpdateConnectedSiteCollectionMetrics]", manager =>
            {
                SqlCommand command = manager.Create();
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.AddWithValue("@ConnectedSiteID", _connectedScDbId);
                command.Parameters.AddWithValue("@NumberOfExternalUsers", numberOfExternalUsers);
                command.ExecuteNonQuery();
            });
        }
    }
}

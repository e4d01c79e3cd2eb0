/*
 * Aggregates SharePoint audit entries into visit counts keyed by tenant, site, user and event
 * time, plus the latest detected change and latest activity per site. ProcessSharePointWorkload
 * routes each entry by its operation name to either the visit path or the change path, and both
 * paths update the shared last-activity map. SaveSharePointAnalytics snapshots visits and detected
 * changes, and sends visits to InsertOrUpdateSiteVisits and activity rows to UpdateSiteActivity.
 * It then subtracts what was saved, so additions made during the save survive.
 */
using Dapper;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.Standard.Reflection;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace MivaVex.SecurityManager.Business.SystemJobs.Helpers
{
    /// <summary>
    /// thread safe class to update site visits.
    /// </summary>
    public class SiteAnalyticsUtil
    {
        /// <summary>
        /// Visit counts per SiteVisitEntry key; which entries share a count depends on that type's
        /// equality.
        /// </summary>
        private readonly ConcurrentDictionary<SiteVisitEntry, int> _siteVisits;
        private readonly ConcurrentDictionary<Guid, DateTime> _siteLastDetectedChanges;
        /// <summary>
        /// Latest visit or change time per site; this class never clears it, so each save resends
        /// every site seen so far.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, DateTime> _siteLastActivity;

        public SiteAnalyticsUtil()
        {
            _siteVisits = new ConcurrentDictionary<SiteVisitEntry, int>();
            _siteLastDetectedChanges = new ConcurrentDictionary<Guid, DateTime>();
            _siteLastActivity = new ConcurrentDictionary<Guid, DateTime>();
        }

        public void ProcessSharePointWorkload(int tenantId, List<CosmosAuditLogEntry> auditEntries)
        {
            foreach (var entry in auditEntries)
            {
                // An operation listed for both site hits and sync triggers counts only as a visit.
                if (ManagementConfigurationSettings.OperationNamesCalculateSiteHits.Contains(entry.Operation))
                {
                    processSiteVisit(tenantId, entry);
                }
                else
                    if (ManagementConfigurationSettings.OperationNamesToTriggerSync.Contains(entry.Operation))
                    {
                        processLastDetectedChange(entry);
                    }
            }
        }

        private void processLastDetectedChange(CosmosAuditLogEntry auditEntry)
        {
            // The default string Equals is ordinal and case-sensitive, so the agent must match
            // exactly.
            if (!string.IsNullOrEmpty(auditEntry.UserAgent)
               && auditEntry.UserAgent.Equals(AppProperties.InternetFacingUserAgent))
            {
                // don't consider internet facing traffic
                return;
            }

            if (string.IsNullOrEmpty(auditEntry.Site) || auditEntry.CreationTime == DateTime.MinValue)
            {
                return;
            }

            // Guid.Parse throws on a non-empty site string that is not a GUID, and the exception
            // ends processing of the rest of the batch.
            var siteGuid = Guid.Parse(auditEntry.Site);
            var creationDate = auditEntry.CreationTime;

            _siteLastDetectedChanges.AddOrUpdate(siteGuid,
                               (k) => creationDate,
                               (k, oldValue) => (oldValue < creationDate) ? creationDate : oldValue); ;

            _siteLastActivity.AddOrUpdate(siteGuid,
                                           (k) => creationDate,
                                           (k, oldValue) => (oldValue < creationDate) ? creationDate : oldValue);
        }

        private void processSiteVisit(int tenantId, CosmosAuditLogEntry auditEntry)
        {
            if (auditEntry.IsEntryIgnoredByPoint || string.IsNullOrEmpty(auditEntry.Site)
                || auditEntry.CreationTime == DateTime.MinValue || string.IsNullOrEmpty(auditEntry.UserId))
            {
                return;
            }

            var siteGuid = Guid.Parse(auditEntry.Site);
            var eventTime = auditEntry.CreationTime;
            var userName = auditEntry.UserId;

            // The time is converted to local time before it becomes part of the key, so grouping
            // follows the server's time zone.
            var key = new SiteVisitEntry
            {
                TenantID = tenantId,
                Date = eventTime.ToLocalTime(),
                SiteGuid = siteGuid,
                UserName = userName
            };

            _siteVisits.AddOrUpdate(key,
                   (k) => 1,
                   (k, oldValue) => oldValue + 1);

            _siteLastActivity.AddOrUpdate(siteGuid,
                                           (k) => eventTime,
                                           (k, oldValue) => (oldValue < eventTime) ? eventTime : oldValue);
        }

        public void SaveSharePointAnalytics()
        {
            // Snapshots fix the exact amounts being saved, which the subtraction at the end relies
            // on.
            var siteVisits = _siteVisits.ToArray();
            var siteLastDetectedChanges = _siteLastDetectedChanges.ToArray();
            var siteVisitEntriesExist = siteVisits.Any();
            var siteLastDetectedChangesExist = siteLastDetectedChanges.Any();

            // Returns before opening a connection, so activity collected on its own is not saved
            // until a visit or change exists.
            if (!siteVisitEntriesExist && !siteLastDetectedChangesExist)
            {
                // nothing to save
                return;
            }

            using (var conn = SqlUtilities.PointSqlConnection())
            {
                SqlUtilities.OpenWithRetry(conn);

                if (siteVisitEntriesExist)
                {
                    conn.Execute("[Analytics].[InsertOrUpdateSiteVisits]", new
                    {
                        SiteVisits = siteVisits.Select(
                            obj => new
                            {
                                obj.Key.TenantID,
                                obj.Key.SiteGuid,
                                obj.Key.DateID,
                                obj.Key.UserName,
                                obj.Value,
                            }).CopyToTable()
                    }, commandType: CommandType.StoredProcedure);
                }

                // A site can appear in two rows, one with only LastActivity and one with only
                // LastDetectedChange; the rows come from the live maps, not the snapshots.
                var siteActivity = new DataTable();

                siteActivity.Columns.Add(new DataColumn("SiteGuid", typeof(Guid)));
                siteActivity.Columns.Add(new DataColumn("LastDetectedChange", typeof(DateTime)) { AllowDBNull = true });
                siteActivity.Columns.Add(new DataColumn("LastActivity", typeof(DateTime)) { AllowDBNull = true });

                _siteLastActivity.ForEach(x => siteActivity.Rows.Add(x.Key, null, x.Value));
                _siteLastDetectedChanges.ForEach(x => siteActivity.Rows.Add(x.Key, x.Value, null));

                conn.Execute("[dbo].[UpdateSiteActivity]", new
                {
                    SiteActivity = siteActivity
                }, commandType: CommandType.StoredProcedure);
            }

            // Saved entries are removed only after both calls succeed, so a failure keeps the counts for the next
            // save.
            foreach (var visit in siteVisits)
            {
                // Subtracts the saved count from the live one: with 3 saved and 2 more counted
                // meanwhile, 5 becomes 2 and stays. If the key had vanished, it is re-added as 0.
                var remaining = _siteVisits.AddOrUpdate(visit.Key, 0, (k, oldValue) => oldValue - visit.Value);
                // Removing only the exact pair with value 0 keeps the key if another visit arrived
                // after the subtraction.
                if (remaining == 0)
                {
                    ((ICollection<KeyValuePair<SiteVisitEntry, int>>)_siteVisits).Remove(new KeyValuePair<SiteVisitEntry, int>(visit.Key, 0));
                }
            }
            // Each change is removed only if its date is unchanged, so a newer date recorded
            // during the save is kept.
            foreach (var change in siteLastDetectedChanges)
            {
                ((ICollection<KeyValuePair<Guid, DateTime>>)_siteLastDetectedChanges).Remove(change);
            }
        }
    }
}

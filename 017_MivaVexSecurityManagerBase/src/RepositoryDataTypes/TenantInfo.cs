/*
 * Flat record of one tenant: identity and domains, per-tenant switches, then two parallel groups
 * of sync fields, one for auto discover and one for users, each with last refresh, loading state,
 * last successful run, crawl status, reason text and worker status.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// A connected tenant as the repositories hand it out: DatabaseId is the tenant's row id,
    /// TenantId its Azure AD tenant id.
    /// </summary>
    public class TenantInfo
    {
        public int DatabaseId { get; set; }
        public Guid TenantId { get; set; }
        public string Title { get; set; }
        public string DomainName { get; set; }
        public string InitialDomain { get; set; }
        public bool MarkedForDeletion { get; set; }
        public bool StoreAuditLogs { get; set; }
        public bool ProtectUserPrivacy { get; set; }
        public bool ProtectOneDrivePrivacy { get; set; }
        public bool ScanOneDrive { get; set; }
        public bool IsTeamsChatActivityEnabled { get; set; }
        /// <summary>
        /// Null when no installation date is stored for the tenant.
        /// </summary>
        public DateTime? FirstInstallationDate { get; set; }

        public DateTime? AutoDiscoverLastRefresh { get; set; }
        /// <summary>
        /// These states are nullable, with null meaning none recorded, but the worker status below
        /// is not nullable and holds the enum's zero value when unset.
        /// </summary>
        public LoadingStateEnum? AutoDiscoverSyncStatus { get; set; }
        public DateTime? AutoDiscoverLastSuccessfulSyncExecutedOn { get; set; }
        public LastCrawlStatusEnum? AutoDiscoverLastCrawlStatus { get; set; }
        public string AutoDiscoverStatusReason { get; set; }
        public SyncWorkerStatusEnum AutoDiscoverSyncWorkerStatus { get; set; }

        public DateTime? UsersLastRefresh { get; set; }
        public LoadingStateEnum? UsersRefreshSyncStatus { get; set; }
        public DateTime? UsersLastSuccessfulSyncExecutedOn { get; set; }
        public LastCrawlStatusEnum? UsersLastCrawlStatus { get; set; }
        public string UsersStatusReason { get; set; }
        public SyncWorkerStatusEnum UserSyncWorkerStatus { get; set; }
    }
}

/*
 * Payload that TenantNotifier broadcasts for one tenant's user sync, keyed by DatabaseId; it
 * mirrors AutoDiscoverData with user-sync fields, and only the id and worker status are
 * non-nullable.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Application.SignalR.Model
{
    [TypeScript]
    public class UsersData
    {
        public int DatabaseId { get; set; }

        [TypeScriptIsNullable]
        public int? UsersRefreshSyncStatus { get; set; }

        [TypeScriptIsNullable]
        public string UsersStatusReason { get; set; }

        [TypeScriptIsNullable]
        public DateTime? UsersLastRefresh { get; set; }

        [TypeScriptIsNullable]
        public DateTime? UsersLastSuccessfulSyncExecutedOn { get; set; }

        [TypeScriptIsNullable]
        public LastCrawlStatusEnum? UsersLastCrawlStatus { get; set; }

        /// <summary>
        /// TenantNotifier always sets this via SyncWorkerDiagnostics, so it carries no nullable
        /// flag.
        /// </summary>
        public SyncWorkerStatusEnum UserSyncWorkerStatus { get; set; }
    }
}

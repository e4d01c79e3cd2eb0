/*
 * Payload that TenantNotifier broadcasts for one tenant's auto-discover sync, keyed by DatabaseId;
 * every field except the id and worker status is nullable and flagged that way.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Application.SignalR.Model
{
    [TypeScript]
    public class AutoDiscoverData
    {
        public int DatabaseId { get; set; }

        [TypeScriptIsNullable]
        public DateTime? AutoDiscoverLastRefresh { get; set; }

        [TypeScriptIsNullable]
        public DateTime? AutoDiscoverLastSuccessfulSyncExecutedOn { get; set; }

        [TypeScriptIsNullable]
        public int? AutoDiscoverSyncStatus { get; set; }

        [TypeScriptIsNullable]
        public string AutoDiscoverStatusReason { get; set; }

        [TypeScriptIsNullable]
        public LastCrawlStatusEnum? AutoDiscoverLastCrawlStatus { get; set; }

        /// <summary>
        /// Not nullable: TenantNotifier always computes it from the tenant's first installation
        /// date and the last successful sync.
        /// </summary>
        public SyncWorkerStatusEnum AutoDiscoverSyncWorkerStatus { get; set; }
    }
}

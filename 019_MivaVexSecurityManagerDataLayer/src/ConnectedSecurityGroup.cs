/*
 * Describes a security group connected for a tenant, identified by its Guid object id. It keeps
 * sync and crawl bookkeeping (last refresh, sync status, last successful sync, last crawl status
 * and reason), an integer state and an optional group type enum.
 */
using MivaVex.SecurityManager.Base.Enums;
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class ConnectedSecurityGroup
    {
        public int TenantID { get; set; }
        public Guid GroupObjectID { get; set; }
        public DateTime? LastRefresh { get; set; }
        public int SyncStatus { get; set; }
        public DateTime? LastSuccessfulSyncExecutedOn { get; set; }
        /// <summary>
        /// Both principal ids are nullable, so a group may be stored without a members principal or
        /// an owners principal.
        /// </summary>
        public int? MembersPrincipalID { get; set; }
        public int? OwnersPrincipalID { get; set; }
        public int State { get; set; }
        public short? LastCrawlStatus { get; set; }
        public string StatusReason { get; set; }
        public SecurityGroupTypeEnum? Type { get; set; }

        public virtual Principal Principal { get; set; }
        public virtual Principal Principal1 { get; set; }
    }
}

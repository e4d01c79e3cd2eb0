/*
 * Carries one security group row that InsertOrUpdateConnectedSecurityGroups turns into a
 * table-valued parameter, after replacing a null Title with an empty string.
 */
using System;

namespace MivaVex.SecurityManager.AutoDiscoverWorker.Model
{
    public class SecurityGroupEntry
    {
        public SecurityGroupEntry()
        {
            // SyncStatus starts at 0 rather than null, so a new entry sends 0 unless set
            // otherwise.
            this.SyncStatus = 0;
        }

        #region db properties

        public int TenantID { get; set; }
        public Guid GroupObjectID { get; set; }
        /// <summary>
        /// Null is allowed here but is turned into an empty string before the merge.
        /// </summary>
        public string Title { get; set; }
        public int? ConnectedSiteCollectionID { get; set; }
        public string AuditTeamGuid { get; set; }
        public string Email { get; set; }
        public string Visibility { get; set; }
        public string ProxyAddresses { get; set; }
        public DateTime CreatedOn { get; set; }
        public int? SyncStatus { get; set; }
        public DateTime? DeletedOn { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsTeamsGroup { get; set; }
        public bool IsUnifiedGroup { get; set; }
        public bool IsYammerGroup { get; set; }
        public int? Type { get; set; }

        #endregion db table field properties
    }
}

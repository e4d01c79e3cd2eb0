/*
 * Row types for orphaned groups, sites and users, each with its site type and, for groups and
 * sites, an optional principal id and display name.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Cleanup
{
    public class OrphanedGroupData
    {
        public int GroupID { get; set; }
        public string GroupName { get; set; }
        public int? PrincipalID { get; set; }
        public string PrincipalDisplayName { get; set; }
        public int MemberCount { get; set; }
        public Enums.SiteTypeEnum SiteType { get; set; }
        public string GroupSiteUrl { get; set; }
    }


    /// <summary>
    /// PrincipalType is nullable like PrincipalID, so a site row may carry neither.
    /// </summary>
    public class OrphanedSiteData
    {
        public int SiteId { get; set; }
        public string SiteName { get; set; }
        public Enums.SiteTypeEnum SiteType { get; set; }
        public string SiteUrl { get; set; }
        public int? PrincipalID { get; set; }
        public string PrincipalDisplayName { get; set; }
        public Enums.PrincipalTypeEnum? PrincipalType { get; set; }
    }

    /// <summary>
    /// Per-site user row combining account state (enabled, deleted, external) with department,
    /// manager and audit items.
    /// </summary>
    public class OrphanedUserData
    {
        public int SiteCollectionID { get; set; }
        public string SiteCollection { get; set; }
        public string SiteCollectionUrl { get; set; }
        public Enums.SiteTypeEnum SiteType { get; set; }

        public int PrincipalId { get; set; }
        public string LoginName { get; set; }
        /// <summary>
        /// Nullable, so it has three states: true, false or unset.
        /// </summary>
        public bool? AccountEnabled { get; set; }
        public bool IsDeleted { get; set; }
        public string DisplayName { get; set; }
        public bool ExternalUser { get; set; }
        public string Department { get; set; }
        public int? ManagerId { get; set; }
        public string Manager { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add audit items without a null check unless the
        /// list is replaced with null.
        /// </summary>
        public System.Collections.Generic.List<Audit.AuditItem> AuditItems { get; set; } = new System.Collections.Generic.List<Audit.AuditItem>();
    }
}

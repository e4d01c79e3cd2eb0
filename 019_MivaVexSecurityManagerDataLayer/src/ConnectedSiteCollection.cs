/*
 * Represents a site collection connected to a tenant. Its own columns cover identity (URL,
 * optional site Guid, name, template, type), storage use and limits, crawl and sync bookkeeping,
 * lifecycle state (kept, archived, deleted) and hub-site details. Its virtual properties reach
 * reviews, Teams channels, roles, administrators, sharing links, alerts, policies, report sets,
 * unified groups, a metrics row and several principals. Alert instances, archived memberships,
 * unified groups and Teams channels in this layer refer back to it.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class ConnectedSiteCollection
    {
        /// <summary>
        /// All seventeen collection properties start as empty sets, so children can be added to a
        /// new site collection without null checks. The single-object references, such as the
        /// metrics, the site object and the principals, are not set here and stay null until
        /// assigned.
        /// </summary>
        public ConnectedSiteCollection()
        {
            InactiveContentSiteReviews = new HashSet<InactiveContentSiteReview>();
            MicrosoftTeamsChannels = new HashSet<MicrosoftTeamsChannel>();
            RoleBaseSecurityRoles = new HashSet<RoleBaseSecurityRole>();
            SharePointSiteAdministrators = new HashSet<SharePointSiteAdministrator>();
            SitePermissionReviews = new HashSet<SitePermissionReview>();
            ArchivedGroupMemberships = new HashSet<ArchivedGroupMembership>();
            UserPermissionReviews = new HashSet<UserPermissionReview>();
            ExternalUsers = new HashSet<Principal>();
            ConnectedUnifiedGroups = new HashSet<ConnectedUnifiedGroup>();
            SharePointSharingLinks = new HashSet<SharePointSharingLink>();
            PermissionsReviewActions = new HashSet<PermissionsReviewAction>();
            ScheduledReportSets = new HashSet<ScheduledReportSet>();
            SpObjectAlertInstances = new HashSet<SpObjectAlertInstance>();
            AlertInstances = new HashSet<AlertInstance>();
            this.PermissionReviewsPolicies = new HashSet<PermissionReviewsPolicies>();
            PermissionsReviewPolicyDisabledUsers = new HashSet<Principal>();
            Policies = new HashSet<Policy>();
        }

        public int ID { get; set; }
        public int TenantID { get; set; }
        public string Url { get; set; }
        public Guid? SiteGuid { get; set; }
        public short? ExternalSharingCapability { get; set; }
        public string Name { get; set; }
        public int SyncStatus { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? DeletedOn { get; set; }
        public DateTime? LastActivityOn { get; set; }
        /// <summary>
        /// Used storage is a decimal count of megabytes, while the warning and maximum thresholds
        /// are whole megabytes stored as long; any of the three may be null.
        /// </summary>
        public decimal? StorageUsedMB { get; set; }
        public long? StorageWarningThresholdMB { get; set; }
        public long? StorageMaxThresholdMB { get; set; }
        public int? SiteOwnerPrincipalID { get; set; }
        public int? RootWebSPObjectID { get; set; }
        public short? LastCrawlStatus { get; set; }
        public string StatusReason { get; set; }
        public string Template { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public DateTime? LastDetectedChange { get; set; }
        /// <summary>
        /// Three separate nullable timestamps: the last sync run, the last full sync and the last
        /// successful sync.
        /// </summary>
        public DateTime? LastSyncExecutedOn { get; set; }
        public DateTime? LastFullSyncExecutedOn { get; set; }
        public DateTime? LastSuccessfulSyncExecutedOn { get; set; }
        public double? LastCrawlDurationSeconds { get; set; }
        public bool AlwaysPerformFullSync { get; set; }
        public int? Type { get; set; }
        public int State { get; set; }
        /// <summary>
        /// Lifecycle columns: an automatic renewal flag, a keep-until date with the keeping
        /// principal, archive time and principal, deleting principal, and a free-text comment on
        /// the last lifecycle action; every date and principal id here is nullable.
        /// </summary>
        public bool IsAutomaticLifecycleRenewalEnabled { get; set; }
        public DateTime? KeepUntilDate { get; set; }
        public int? KeptByPrincipalID { get; set; }
        public DateTime? ArchivedOn { get; set; }
        public int? ArchivedByPrincipalID { get; set; }
        public int? DeletedByPrincipalID { get; set; }
        public string LifecycleManagementActionComment { get; set; }
        /// <summary>
        /// Hub-site details are all optional; IsHubSite is a nullable bool, so null is distinct
        /// from false.
        /// </summary>
        public bool? IsHubSite { get; set; }
        public Guid? HubSiteGUID { get; set; }
        public string HubTitle { get; set; }
        public virtual Principal KeptByPrincipal { get; set; }
        public virtual Principal SiteOwnerPrincipal { get; set; }
        public virtual SharePointSiteObject SharePointSiteObject { get; set; }
        public virtual ICollection<InactiveContentSiteReview> InactiveContentSiteReviews { get; set; }
        public virtual ICollection<MicrosoftTeamsChannel> MicrosoftTeamsChannels { get; set; }
        public virtual ICollection<RoleBaseSecurityRole> RoleBaseSecurityRoles { get; set; }
        public virtual ICollection<SharePointSiteAdministrator> SharePointSiteAdministrators { get; set; }
        public virtual ICollection<SitePermissionReview> SitePermissionReviews { get; set; }
        public virtual ICollection<ArchivedGroupMembership> ArchivedGroupMemberships { get; set; }
        public virtual ICollection<UserPermissionReview> UserPermissionReviews { get; set; }
        /// <summary>
        /// ExternalUsers and PermissionsReviewPolicyDisabledUsers are separate Principal sets, so
        /// one principal can belong to both.
        /// </summary>
        public virtual ICollection<Principal> ExternalUsers { get; set; }
        public virtual ICollection<ConnectedUnifiedGroup> ConnectedUnifiedGroups { get; set; }
        public virtual Principal ArchivedByPrincipal { get; set; }
        public virtual Principal DeletedByPrincipal { get; set; }
        public virtual Tenant Tenant { get; set; }
        public virtual ICollection<SharePointSharingLink> SharePointSharingLinks { get; set; }
        public virtual ICollection<PermissionsReviewAction> PermissionsReviewActions { get; set; }
        public virtual ICollection<ScheduledReportSet> ScheduledReportSets { get; set; }
        public virtual ICollection<SpObjectAlertInstance> SpObjectAlertInstances { get; set; }
        public virtual ICollection<AlertInstance> AlertInstances { get; set; }
        public virtual ICollection<PermissionReviewsPolicies> PermissionReviewsPolicies { get; set; }
        public virtual ICollection<Principal> PermissionsReviewPolicyDisabledUsers { get; set; }
        /// <summary>
        /// A single metrics object rather than a collection, holding the site's external-user
        /// count.
        /// </summary>
        public virtual ConnectedSiteCollectionMetrics ConnectedSiteCollectionMetrics { get; set; }
        public virtual ICollection<Policy> Policies { get; set; }
        public virtual Principal OwnerGroup { get; set; }
    }
}

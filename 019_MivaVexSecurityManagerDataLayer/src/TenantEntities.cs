/*
 * Entity classes for a tenant, its single metrics row and its option rows, shaped for Entity
 * Framework with virtual navigation properties. Tenant holds the tenant's identifiers, settings
 * flags and per-area sync bookkeeping, and it links to every collection of tenant-owned records.
 * Its constructor gives every collection an empty set, while its single-object navigations stay
 * null until they are assigned or loaded. TenantMetric and TenantOption each carry an int tenant
 * id of the same type as Tenant.ID, plus a navigation back to the tenant.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{


    public class Tenant
    {
        /// <summary>
        /// Starting every collection as an empty HashSet lets code add child records to a new
        /// tenant without null checks, and the set also drops duplicate references to the same
        /// object.
        /// </summary>
        public Tenant()
        {
            this.Contents = new HashSet<Content>();
            this.ConnectedSiteCollections = new HashSet<ConnectedSiteCollection>();
            this.ConnectedUnifiedGroups = new HashSet<ConnectedUnifiedGroup>();
            this.EmailRequests = new HashSet<EmailRequestEntry>();
            this.EmailSenderLogs = new HashSet<EmailSenderLog>();
            this.Principals = new HashSet<Principal>();
            this.Principals_Licenses = new HashSet<Principals_Licenses>();
            this.SharePointSiteObjects = new HashSet<SharePointSiteObject>();
            this.Tasks = new HashSet<PointTask>();
            this.TaskTargetOptions = new HashSet<TaskTargetOptions>();
            this.InactiveContentSiteReviews = new HashSet<InactiveContentSiteReview>();
            this.PermissionReviews = new HashSet<PermissionReview>();
            this.UserActionLogs = new HashSet<UserActionLogs>();
            this.ScheduledReportSets = new HashSet<ScheduledReportSet>();
            this.AlertInstance = new HashSet<AlertInstance>();
            this.PermissionReviewsPolicies = new HashSet<PermissionReviewsPolicies>();
            this.Roles = new HashSet<Roles>();
            this.Microsoft365ActiveUserDetails = new HashSet<Microsoft365ActiveUserDetails>();
            this.SubscribedSKUs = new HashSet<SubscribedSKUs>();
            this.Policies = new HashSet<Policy>();
            this.PolicyViolations = new HashSet<PolicyViolation>();
            this.IgnoredPolicies = new HashSet<IgnoredPolicy>();
            this.TenantOptions = new HashSet<TenantOption>();
            this.ProvisioningRequests = new HashSet<ProvisioningRequest>();
            this.ApprovalRequests = new HashSet<ApprovalRequest>();
            this.ApprovalPolicies = new HashSet<ApprovalPolicy>();
            this.ResourceTemplates = new HashSet<ResourceTemplate>();
            this.Notifications = new HashSet<Notification>();
        }

        /// <summary>
        /// The tenant has two identifiers: the int ID, whose type matches the TenantId and TenantID
        /// properties of related entities, and a separate Guid.
        /// </summary>
        public int ID { get; set; }
        public System.Guid TenantGuid { get; set; }

        public string Name { get; set; }

        public int TenantType { get; set; }

        public bool MarkedForDeletion { get; set; }

        public int SPVersion { get; set; }

        /// <summary>
        /// Users, Autodiscover, GlobalAdmins and UnusedContent each use the same three fields: a
        /// last refresh time, an int sync status, and the time of the last successful run. All
        /// three are nullable, so a tenant can be saved before any of them is set.
        /// </summary>
        public Nullable<System.DateTime> UsersLastRefresh { get; set; }

        public Nullable<int> UsersRefreshSyncStatus { get; set; }

        public Nullable<System.DateTime> UsersLastSuccessfulSyncExecutedOn { get; set; }

        public Nullable<System.DateTime> AutodiscoverLastRefresh { get; set; }

        public Nullable<int> AutodiscoverSyncStatus { get; set; }

        public Nullable<System.DateTime> AutodiscoverLastSuccessfulSyncExecutedOn { get; set; }

        public Nullable<System.DateTime> GlobalAdminsLastRefresh { get; set; }

        public Nullable<int> GlobalAdminsSyncStatus { get; set; }

        public Nullable<System.DateTime> GlobalAdminsLastSuccessfulSyncExecutedOn { get; set; }

        public Nullable<System.DateTime> UnusedContentLastRefresh { get; set; }

        public Nullable<int> UnusedContentSyncStatus { get; set; }

        public Nullable<System.DateTime> UnusedContentLastSuccessfulSyncExecutedOn { get; set; }

        public string InitialDomain { get; set; }

        public string DefaultDomain { get; set; }

        /// <summary>
        /// These flags are plain bools, so they are false on a new Tenant until set.
        /// </summary>
        public bool StoreAuditLogs { get; set; }

        public bool ProtectUserPrivacy { get; set; }

        /// <summary>
        /// Nullable, so a missing date can be told apart from a real one.
        /// </summary>
        public Nullable<System.DateTime> FirstInstallationDate { get; set; }

        public Nullable<System.DateTime> AuditLogsCollectionStartTime { get; set; }

        public bool ScanOneDrive { get; set; }

        public bool ProtectOneDrivePrivacy { get; set; }

        /// <summary>
        /// Each of the same four areas also has a short crawl status with a free-text reason, both
        /// optional.
        /// </summary>
        public Nullable<short> AutoDiscoverLastCrawlStatus { get; set; }
        public string AutoDiscoverStatusReason { get; set; }

        public Nullable<short> UsersLastCrawlStatus { get; set; }
        public string UsersStatusReason { get; set; }

        public Nullable<short> GlobalAdminsLastCrawlStatus { get; set; }
        public string GlobalAdminsStatusReason { get; set; }

        public Nullable<short> UnusedContentLastCrawlStatus { get; set; }
        public string UnusedContentStatusReason { get; set; }
        public bool IsTeamsChatActivityEnabled { get; set; }
        /// <summary>
        /// A nullable long, so an unknown total is stored as null rather than as zero.
        /// </summary>
        public Nullable<long> TotalStorageMB { get; set; }

        public bool IsTeamsAppDeployed { get; set; }

        /// <summary>
        /// The navigations are virtual so Entity Framework can override them, and the collections
        /// below are the ones filled by the constructor.
        /// </summary>
        public virtual ICollection<Content> Contents { get; set; }
        public virtual ICollection<ConnectedSiteCollection> ConnectedSiteCollections { get; set; }
        public virtual ICollection<ConnectedUnifiedGroup> ConnectedUnifiedGroups { get; set; }
        public virtual ICollection<EmailRequestEntry> EmailRequests { get; set; }
        public virtual ICollection<EmailSenderLog> EmailSenderLogs { get; set; }
        public virtual ICollection<Principal> Principals { get; set; }
        public virtual ICollection<Principals_Licenses> Principals_Licenses { get; set; }
        public virtual ICollection<SharePointSiteObject> SharePointSiteObjects { get; set; }
        public virtual ICollection<PointTask> Tasks { get; set; }
        public virtual ICollection<TaskTargetOptions> TaskTargetOptions { get; set; }
        /// <summary>
        /// Unlike the collections, the single-object navigations are not set by the constructor and
        /// are null on a new Tenant.
        /// </summary>
        public virtual TenantMetric TenantMetric { get; set; }
        public virtual InactiveContentOptions InactiveContentOption { get; set; }
        public virtual ICollection<InactiveContentSiteReview> InactiveContentSiteReviews { get; set; }
        public virtual ICollection<PermissionReview> PermissionReviews { get; set; }
        public virtual ICollection<UserActionLogs> UserActionLogs { get; set; }
        public virtual ICollection<ScheduledReportSet> ScheduledReportSets { get; set; }
        public virtual ICollection<AlertInstance> AlertInstance { get; set; }
        public virtual ICollection<PermissionReviewsPolicies> PermissionReviewsPolicies { get; set; }
        public virtual PermissionsReviewOptions PermissionsReviewOptions { get; set; }
        public virtual ICollection<Roles> Roles { get; set; }
        public virtual ICollection<Microsoft365ActiveUserDetails> Microsoft365ActiveUserDetails { get; set; }
        public virtual ICollection<SubscribedSKUs> SubscribedSKUs { get; set; }
        public virtual ICollection<Policy> Policies { get; set; }
        public virtual ICollection<PolicyViolation> PolicyViolations { get; set; }
        public virtual AutomatedWorkflowOption AutomatedWorkflowOption { get; set; }
        public virtual ICollection<IgnoredPolicy> IgnoredPolicies { get; set; }
        public virtual ICollection<TenantOption> TenantOptions { get; set; }
        public virtual ICollection<ProvisioningRequest> ProvisioningRequests { get; set; }
        public virtual ICollection<ApprovalRequest> ApprovalRequests { get; set; }
        public virtual ICollection<ApprovalPolicy> ApprovalPolicies { get; set; }
        public virtual ICollection<ResourceTemplate> ResourceTemplates { get; set; }
        public virtual ICollection<Notification> Notifications { get; set; }
    }


    /// <summary>
    /// One metrics row per tenant, identified only by TenantId, because it has no key of its own.
    /// </summary>
    public class TenantMetric
    {

        public TenantMetric()
        { }

        /// <summary>
        /// Holds the owning tenant's ID and is the only identifying value the class has.
        /// </summary>
        public int TenantId { get; set; }

        /// <summary>
        /// The counters are non-nullable ints, so an unfilled metric reads as zero and cannot be
        /// told apart from a real count of zero.
        /// </summary>
        public Int32 TotalUsers { get; set; }
        public Int32 LicensedUsers { get; set; }
        public Int32 E1 { get; set; }
        public Int32 E3 { get; set; }
        public Int32 E5 { get; set; }
        public Int32 AADP1 { get; set; }
        public Int32 AADP2 { get; set; }
        public Int32 ExternalUsers { get; set; }
        public Int32 ClassicSites { get; set; }
        public Int32 O365Groups { get; set; }
        public Int32 O365GroupsWithoutTeams { get; set; }
        public Int32 Teams { get; set; }
        public Int32 OneDrives { get; set; }
        public Int32 PrivateChannelSiteCollections { get; set; }

        /// <summary>
        /// These further counters follow the same rule and also default to zero.
        /// </summary>
        public Int32 A1 { get; set; }
        public Int32 A3 { get; set; }
        public Int32 A5 { get; set; }
        public Int32 F1 { get; set; }
        public Int32 O365F3 { get; set; }
        public Int32 M365F3 { get; set; }
        public virtual Tenant Tenant { get; set; }
    }


    /// <summary>
    /// A single option value for a tenant, identified by OptionID and TenantID together, since the
    /// class has no separate row id.
    /// </summary>
    public class TenantOption
    {
        public int OptionID { get; set; }
        public int TenantID { get; set; }
        /// <summary>
        /// The value is always held as a string, whatever kind of setting the option stands for.
        /// </summary>
        public string OptionValue { get; set; }

        public virtual Tenant Tenant { get; set; }
    }
}

/*
 * Represents one principal of a tenant. Its scalar columns are an integer PrincipalID, a name and
 * display name, an email, a type id, an optional site, account and cloud flags, deletion and
 * activity times, and an optional Guid. The rest of the class is navigation properties: 49
 * collections and two single references, Principals_Job and Tenant. Through these the data layer
 * reaches reviews, tasks, roles, site objects, alerts, policies, provisioning and approval
 * records. The constructor creates every collection as an empty HashSet, so a new principal can
 * take related items before it is saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class Principal
    {
        /// <summary>
        /// Each collection gets its own new HashSet, so two Principal instances never share a set,
        /// and adding to one principal's collection leaves the others untouched. Neither single
        /// reference is created here, and both stay null until they are assigned or loaded.
        /// </summary>
        public Principal()
        {
            this.PermissionReviews = new HashSet<PermissionReview>();
            this.PointRoleAssignments = new HashSet<PointRoleAssignments>();
            this.Principals_Job1 = new HashSet<Principals_Job>();
            this.Principals_Licenses = new HashSet<Principals_Licenses>();
            this.RoleBaseSecurityRoles = new HashSet<RoleBaseSecurityRole>();
            this.SharePointSiteAdministrators = new HashSet<SharePointSiteAdministrator>();
            this.SharePointSiteObjects = new HashSet<SharePointSiteObject>();
            this.SharePointSiteObjects1 = new HashSet<SharePointSiteObject>();
            this.SharePointSiteRoleAssignments = new HashSet<SharePointSiteRoleAssignment>();
            this.SitePermissionReviews = new HashSet<SitePermissionReview>();
            this.Tasks = new HashSet<PointTask>();
            this.UserActionLogs = new HashSet<UserActionLogs>();
            this.PointRoleAssignments1 = new HashSet<PointRoleAssignments>();
            // Members, MemberInGroups, Owners and OwnerInGroups are all sets of Principal, so a
            // principal can refer to others of its own type. An item added to one of these four
            // sets is not added to the other three by this class.
            this.Members = new HashSet<Principal>();
            this.MemberInGroups = new HashSet<Principal>();
            this.Owners = new HashSet<Principal>();
            this.OwnerInGroups = new HashSet<Principal>();
            this.InactiveContentSiteReviews = new HashSet<InactiveContentSiteReview>();
            this.InactiveContentUserTasks = new HashSet<InactiveContentUserTask>();
            this.ConnectedSecurityGroups = new HashSet<ConnectedSecurityGroup>();
            this.ConnectedSecurityGroups1 = new HashSet<ConnectedSecurityGroup>();
            // Seven collections point at ConnectedSiteCollection: ConnectedSiteCollections,
            // ConnectedSiteCollections1 to 4, ConnectedSiteCollections11 and
            // SPOwnerGroupParentSiteCollection. Each is a separate relationship, and the number
            // suffixes imply no order. Swapping one for another makes a caller reach a different
            // set of rows.
            this.ConnectedSiteCollections = new HashSet<ConnectedSiteCollection>();
            this.ConnectedSiteCollections1 = new HashSet<ConnectedSiteCollection>();
            this.ArchivedGroupMemberships = new HashSet<ArchivedGroupMembership>();
            this.ArchivedGroupMemberships1 = new HashSet<ArchivedGroupMembership>();
            UserPermissionReviews = new HashSet<UserPermissionReview>();
            ConnectedSiteCollections2 = new HashSet<ConnectedSiteCollection>();
            ConnectedSiteCollections3 = new HashSet<ConnectedSiteCollection>();
            ConnectedSiteCollections11 = new HashSet<ConnectedSiteCollection>();
            SharePointSharingLinks = new HashSet<SharePointSharingLink>();
            ScheduledReportSets = new HashSet<ScheduledReportSet>();
            // These four AlertInstance sets, and the two AlertInstanceHistory sets further down,
            // are distinct relationships to the same types, told apart only by property name.
            CreatedAlertInstances = new HashSet<AlertInstance>();
            ModifiedAlertInstances = new HashSet<AlertInstance>();
            MailingListAlertInstances = new HashSet<AlertInstance>();
            UserAlertInstances = new HashSet<AlertInstance>();
            CreatedByPermissionReviewsPolicies = new HashSet<PermissionReviewsPolicies>();
            LastModifiedByPermissionReviewsPolicies = new HashSet<PermissionReviewsPolicies>();
            PerformedAlertInstances = new HashSet<AlertInstanceHistory>();
            ResolvedAlertInstances = new HashSet<AlertInstanceHistory>();
            ConnectedSiteCollections4 = new HashSet<ConnectedSiteCollection>();
            this.Roles = new HashSet<Roles>();
            this.Microsoft365ActiveUserDetails = new HashSet<Microsoft365ActiveUserDetails>();
            this.PolicyViolationLogs = new HashSet<PolicyViolationLog>();
            this.PolicyViolations = new HashSet<PolicyViolation>();
            SPOwnerGroupParentSiteCollection = new HashSet<ConnectedSiteCollection>();
            ApprovalRequests = new HashSet<ApprovalRequest>();
            ProvisioningRequests = new HashSet<ProvisioningRequest>();
            ApprovalRequestResponses = new HashSet<ApprovalRequestRespons>();
            ResourceTemplates = new HashSet<ResourceTemplate>();
        }
        #region Columns
        
        /// <summary>
        /// This is an int, the same type as the PrincipalId fields of PointRoleAssignments,
        /// PolicyViolationLog and Principals_Licenses, whereas Id below is a Guid.
        /// </summary>
        public int PrincipalID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// This is a plain int, so the type itself puts no bound on which principal type values can
        /// be stored.
        /// </summary>
        public int PrincipalTypeID { get; set; }
        /// <summary>
        /// This is nullable, so a principal can be saved with no site.
        /// </summary>
        public Nullable<int> SiteID { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public int TenantID { get; set; }
        public Nullable<int> GroupSharingLinkKindID { get; set; }
        /// <summary>
        /// AccountEnabled and IsCloudUser are nullable bools with three states, so callers must
        /// decide how to treat null rather than reading it as false.
        /// </summary>
        public Nullable<bool> AccountEnabled { get; set; }
        public bool ExternalUser { get; set; }
        /// <summary>
        /// This is a nullable Guid kept apart from the int PrincipalID. It can be null while
        /// PrincipalID is set, so it cannot stand in for that value.
        /// </summary>
        public Nullable<System.Guid> Id { get; set; }
        public Nullable<bool> IsCloudUser { get; set; }
        /// <summary>
        /// Deletion is held twice, as the nullable DeletedDateTime and the IsDeleted flag. Nothing
        /// in this class keeps them in step, so code that changes one has to set the other itself.
        /// </summary>
        public Nullable<System.DateTime> DeletedDateTime { get; set; }
        public Nullable<System.DateTime> CreatedDateTime { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Both activity times are nullable, so null stays distinct from any real timestamp.
        /// </summary>
        public Nullable<System.DateTime> LastLoggedIn { get; set; }
        public Nullable<System.DateTime> LastOneDriveSynced { get; set; }

        #endregion

        #region Relations
        public virtual ICollection<PermissionReview> PermissionReviews { get; set; }
        public virtual ICollection<PointRoleAssignments> PointRoleAssignments { get; set; }
        /// <summary>
        /// This is a single Principals_Job reference, while Principals_Job1 below is a set of the
        /// same type, so they are separate relationships.
        /// </summary>
        public virtual Principals_Job Principals_Job { get; set; }
        public virtual ICollection<Principals_Job> Principals_Job1 { get; set; }
        public virtual ICollection<Principals_Licenses> Principals_Licenses { get; set; }
        public virtual ICollection<RoleBaseSecurityRole> RoleBaseSecurityRoles { get; set; }
        public virtual ICollection<SharePointSiteAdministrator> SharePointSiteAdministrators { get; set; }
        public virtual ICollection<SharePointSiteObject> SharePointSiteObjects { get; set; }
        /// <summary>
        /// SharePointSiteObjects and SharePointSiteObjects1 are separate relationships to one type,
        /// like the plain and 1-suffixed pairs for ConnectedSecurityGroups,
        /// ArchivedGroupMemberships and PointRoleAssignments. They must not be used
        /// interchangeably.
        /// </summary>
        public virtual ICollection<SharePointSiteObject> SharePointSiteObjects1 { get; set; }
        public virtual ICollection<SharePointSiteRoleAssignment> SharePointSiteRoleAssignments { get; set; }
        public virtual ICollection<SitePermissionReview> SitePermissionReviews { get; set; }
        public virtual ICollection<PointTask> Tasks { get; set; }
        public virtual ICollection<UserActionLogs> UserActionLogs { get; set; }
        public virtual ICollection<PointRoleAssignments> PointRoleAssignments1 { get; set; }
        public virtual ICollection<Principal> Members { get; set; }
        public virtual ICollection<Principal> MemberInGroups { get; set; }
        public virtual ICollection<Principal> Owners { get; set; }
        public virtual ICollection<Principal> OwnerInGroups { get; set; }
        public virtual ICollection<InactiveContentSiteReview> InactiveContentSiteReviews { get; set; }
        public virtual ICollection<InactiveContentUserTask> InactiveContentUserTasks { get; set; }
        public virtual ICollection<ConnectedSecurityGroup> ConnectedSecurityGroups { get; set; }
        public virtual ICollection<ConnectedSecurityGroup> ConnectedSecurityGroups1 { get; set; }
        public virtual ICollection<ConnectedSiteCollection> ConnectedSiteCollections { get; set; }
        public virtual ICollection<ConnectedSiteCollection> ConnectedSiteCollections1 { get; set; }
        public virtual ICollection<ArchivedGroupMembership> ArchivedGroupMemberships { get; set; }
        public virtual ICollection<ArchivedGroupMembership> ArchivedGroupMemberships1 { get; set; }
        public virtual ICollection<UserPermissionReview> UserPermissionReviews { get; set; }
        public virtual ICollection<ConnectedSiteCollection> ConnectedSiteCollections2 { get; set; }
        public virtual ICollection<ConnectedSiteCollection> ConnectedSiteCollections3 { get; set; }
        public virtual ICollection<ConnectedSiteCollection> ConnectedSiteCollections11 { get; set; }
        /// <summary>
        /// This is the single tenant reference. Like every navigation in this class it is virtual,
        /// so Entity Framework can fill it lazily through a proxy.
        /// </summary>
        public virtual Tenant Tenant { get; set; }
        public virtual ICollection<SharePointSharingLink> SharePointSharingLinks { get; set; }
        public virtual ICollection<ScheduledReportSet> ScheduledReportSets { get; set; }
        public virtual ICollection<AlertInstance> CreatedAlertInstances { get; set; }
        public virtual ICollection<AlertInstance> ModifiedAlertInstances { get; set; }
        public virtual ICollection<AlertInstance> MailingListAlertInstances { get; set; }
        public virtual ICollection<AlertInstance> UserAlertInstances { get; set; }
        public virtual ICollection<PermissionReviewsPolicies> CreatedByPermissionReviewsPolicies { get; set; }
        public virtual ICollection<PermissionReviewsPolicies> LastModifiedByPermissionReviewsPolicies { get; set; }
        public virtual ICollection<AlertInstanceHistory> PerformedAlertInstances { get; set; }
        public virtual ICollection<AlertInstanceHistory> ResolvedAlertInstances { get; set; }
        public virtual ICollection<ConnectedSiteCollection> ConnectedSiteCollections4 { get; set; }
        public virtual ICollection<Roles> Roles { get; set; }
        public virtual ICollection<Microsoft365ActiveUserDetails> Microsoft365ActiveUserDetails { get; set; }
        public virtual ICollection<PolicyViolationLog> PolicyViolationLogs { get; set; }
        public virtual ICollection<PolicyViolation> PolicyViolations { get; set; }
        public virtual ICollection<ConnectedSiteCollection> SPOwnerGroupParentSiteCollection { get; set; }
        public virtual ICollection<ApprovalRequest> ApprovalRequests { get; set; }
        public virtual ICollection<ProvisioningRequest> ProvisioningRequests { get; set; }
        public virtual ICollection<ApprovalRequestRespons> ApprovalRequestResponses { get; set; }
        public virtual ICollection<ResourceTemplate> ResourceTemplates { get; set; }

        #endregion
    }
}

/*
 * Database-first Entity Framework context that exposes the mapped entity sets as DbSets.
 * SetConnectionString or SetPointConnectionString stores an entity connection string in a static
 * field, and the parameterless constructor reads it. Both constructors run init, which copies the
 * static DefaultCommandTimeout onto the new context. Both statics must therefore be set before
 * contexts are created. The model comes from compiled metadata resources, never from code-first
 * conventions.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using MivaVex.SecurityManager.DataLayer.EF;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class SSMEntities : DbContext
    {

        #region Methods

        /// <summary>
        /// The timeout is copied here only once, so a later change to DefaultCommandTimeout does
        /// not reach contexts that already exist.
        /// </summary>
        private void init()
        {
            this.Database.CommandTimeout = DefaultCommandTimeout;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Holds the wrapped entity connection string for the parameterless constructor; it is
        /// shared by every context in the AppDomain.
        /// </summary>
        private static string _defaultConnectionString;

        /// <summary>
        /// Command timeout in seconds for each new context; it starts at 300, which is five
        /// minutes.
        /// </summary>
        private static int _defaultCommandTimeout = 300;

        public static int DefaultCommandTimeout
        {
            get
            {
                return _defaultCommandTimeout;
            }
            set
            {
                // A zero is ignored rather than stored, so setting 60 and then 0 leaves 60. Any
                // other value is stored as given.
                if (value == 0)
                    return;
                _defaultCommandTimeout = value;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Accepts a plain SQL Server connection string and stores its entity form. Only contexts
        /// built afterwards use it.
        /// </summary>
        public static void SetConnectionString(string connectionString)
        {

            _defaultConnectionString = getEntityFrameworkConnStrSQL(connectionString);
        }

        /// <summary>
        /// Wraps a provider string in entity connection string format. The result names the model's
        /// conceptual, storage and mapping resources in the assembly, selects SqlClient, and
        /// appends options. For example, 'Data Source=srv;Initial Catalog=db' gets the provider
        /// part 'Data Source=srv;Initial
        /// Catalog=db;multipleactiveresultsets=True;App=EntityFramework'.
        /// </summary>
        private static string getEntityFrameworkConnStrSQL(string connString)
        {
            // Multiple active result sets keep several readers open on one connection. Lazy
            // loading needs this when a navigation property is read while another query is still
            // being enumerated. App sets the application name that SQL Server reports.
            return string.Format("metadata=res://MivaVex.SecurityManager.DataLayer/SSMEntities.csdl|res://MivaVex.SecurityManager.DataLayer/SSMEntities.ssdl|res://MivaVex.SecurityManager.DataLayer/SSMEntities.msl;provider=System.Data.SqlClient;provider connection string='{0};multipleactiveresultsets=True;App=EntityFramework'", connString);
        }

        /// <summary>
        /// Uses whatever SetConnectionString last stored, so that call must come first for the
        /// context to reach the intended database.
        /// </summary>
        public SSMEntities()
            : base(_defaultConnectionString)
        {
            init();
        }

        /// <summary>
        /// Passes the argument to DbContext unwrapped, so it must already be an entity connection
        /// string or a connection string name. A plain SQL string would fall into code-first and
        /// hit the exception in OnModelCreating.
        /// </summary>
        public SSMEntities(string connectionString)
            : base(connectionString)
        {
            init();
        }

        #endregion


    }

    partial class SSMEntities
    {
        /// <summary>
        /// Entity Framework calls this only when it builds the model from code. Throwing makes that
        /// path fail at once, because the model must come from the metadata named in the entity
        /// connection string.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }

        /// <summary>
        /// Entity Framework fills these settable DbSet properties when the context is constructed;
        /// virtual lets subclasses override them.
        /// </summary>
        public virtual DbSet<JobWorkItemState> JobWorkItemStates { get; set; }
        public virtual DbSet<Option> Options { get; set; }
        public virtual DbSet<SharePointObjectType> SharePointObjectTypes { get; set; }
        public virtual DbSet<SystemJob> SystemJobs { get; set; }
        public virtual DbSet<SystemJobsLog> SystemJobsLogs { get; set; }
        public virtual DbSet<SystemJobWorkItem> SystemJobWorkItems { get; set; }
        public virtual DbSet<SharePointCredential> SharePointCredentials { get; set; }
        public virtual DbSet<AzureCredentialTenantDetail> AzureCredentialTenantDetails { get; set; }
        public virtual DbSet<Content> Contents { get; set; }
        public virtual DbSet<IndexStat> IndexStats { get; set; }
        public virtual DbSet<SharePointSiteObject> SharePointSiteObjects { get; set; }
        public virtual DbSet<MicrosoftTeamsSetting> MicrosoftTeamsSettings { get; set; }
        public virtual DbSet<Filter> Filters { get; set; }
        public virtual DbSet<Principals_Job> Principals_Job { get; set; }
        public virtual DbSet<RoleBaseSecurityRole> RoleBaseSecurityRoles { get; set; }
        public virtual DbSet<Principals_Licenses> Principals_Licenses { get; set; }
        public virtual DbSet<SharePointSiteRoles> SharePointSiteRoles { get; set; }
        public virtual DbSet<UserActionLogDetails> UserActionLogDetails { get; set; }
        public virtual DbSet<UserActionLogs> UserActionLogs { get; set; }
        public virtual DbSet<SharePointSiteRoleAssignment> SharePointSiteRoleAssignments { get; set; }
        public virtual DbSet<SharePointSiteAdministrator> SharePointSiteAdministrators { get; set; }
        public virtual DbSet<TenantMetric> TenantMetrics { get; set; }
        public virtual DbSet<MicrosoftTeamsChannel> MicrosoftTeamsChannels { get; set; }
        public virtual DbSet<PointRole> PointRoles { get; set; }
        public virtual DbSet<PointBasePermission> PointBasePermissions { get; set; }
        public virtual DbSet<PointTask> PointTasks { get; set; }
        public virtual DbSet<SitePermissionReview> SitePermissionReviews { get; set; }
        public virtual DbSet<TaskTargetOptions> TaskTargetOptions { get; set; }
        public virtual DbSet<PointRoleAssignments> PointRoleAssignments { get; set; }
        public virtual DbSet<EmailRequestEntry> EmailRequests { get; set; }
        public virtual DbSet<EmailSenderLog> EmailSenderLogs { get; set; }
        public virtual DbSet<PermissionReview> PermissionReviews { get; set; }
        public virtual DbSet<Principal> Principals { get; set; }
        public virtual DbSet<InactiveContentSiteReview> InactiveContentSiteReviews { get; set; }
        public virtual DbSet<InactiveContentUserTask> InactiveContentUserTasks { get; set; }
        public virtual DbSet<GroupUnusedContent> GroupUnusedContents { get; set; }
        public virtual DbSet<ConnectedSecurityGroup> ConnectedSecurityGroups { get; set; }
        public virtual DbSet<ConnectedSiteCollection> ConnectedSiteCollections { get; set; }
        public virtual DbSet<ArchivedGroupMembership> ArchivedGroupMemberships { get; set; }
        public virtual DbSet<UserPermissionReview> UserPermissionReviews { get; set; }
        public virtual DbSet<ConnectedUnifiedGroup> ConnectedUnifiedGroups { get; set; }
        public virtual DbSet<InactiveContentOptions> InactiveContentOptions { get; set; }
        public virtual DbSet<Tenant> Tenants { get; set; }
        public virtual DbSet<SharePointSharingLink> SharePointSharingLinks { get; set; }
        public virtual DbSet<PermissionsReviewAction> PermissionsReviewActions { get; set; }
        public virtual DbSet<ScheduledReport> ScheduledReports { get; set; }
        public virtual DbSet<ScheduledReportSet> ScheduledReportSets { get; set; }
        public virtual DbSet<AlertInstance> AlertInstance { get; set; }
        public virtual DbSet<SpObjectAlertInstance> SpObjectAlertInstance { get; set; }
        public virtual DbSet<PermissionReviewsPolicies> PermissionReviewsPolicies { get; set; }
        public virtual DbSet<AlertInstanceHistory> AlertInstanceHistory { get; set; }
        public virtual DbSet<PermissionsReviewOptions> PermissionsReviewOptions { get; set; }
        public virtual DbSet<Roles> Roles { get; set; }
        public virtual DbSet<Microsoft365ActiveUserDetails> Microsoft365ActiveUserDetails { get; set; }
        public virtual DbSet<SubscribedSKUs> SubscribedSKUs { get; set; }
        public virtual DbSet<ConnectedSiteCollectionMetrics> ConnectedSiteCollectionMetrics { get; set; }
        public virtual DbSet<Policy> Policies { get; set; }
        public virtual DbSet<PolicyViolationLog> PolicyViolationLogs { get; set; }
        public virtual DbSet<PolicyViolation> PolicyViolations { get; set; }
        public virtual DbSet<PolicyViolationTask> PolicyViolationTasks { get; set; }
        public virtual DbSet<AutomatedWorkflowOption> AutomatedWorkflowOptions { get; set; }
        public virtual DbSet<TenantOption> TenantOptions { get; set; }
        public virtual DbSet<IgnoredPolicy> IgnoredPolicies { get; set; }
        public virtual DbSet<ProvisioningRequest> ProvisioningRequests { get; set; }
        public virtual DbSet<ApprovalStageDefinition> ApprovalStageDefinitions { get; set; }
        public virtual DbSet<ApprovalStageRequirement> ApprovalStageRequirements { get; set; }
        public virtual DbSet<IntegrationEvent> IntegrationEvents { get; set; }
        public virtual DbSet<ApprovalRequest> ApprovalRequests { get; set; }
        public virtual DbSet<ApprovalRequestProcessStage> ApprovalRequestProcessStages { get; set; }
        public virtual DbSet<ApprovalPolicy> ApprovalPolicies { get; set; }
        public virtual DbSet<ResourceTemplateAppliedPolicy> ResourceTemplateAppliedPolicies { get; set; }
        public virtual DbSet<ResourceTemplate> ResourceTemplates { get; set; }
        public virtual DbSet<ProvisionedResourcesCache> ProvisionedResourcesCaches { get; set; }
        public virtual DbSet<Notification> Notifications { get; set; }
        public virtual DbSet<CreationRule> CreationRules { get; set; }
        public virtual DbSet<ApprovalRequestRespons> ApprovalRequestResponses { get; set; }

        /// <summary>
        /// Points both access paths at one database. Entity Framework gets the wrapped entity
        /// string, while SqlUtilities.DefaultConnectionString receives the caller's string
        /// unchanged.
        /// </summary>
        public static void SetPointConnectionString(string connectionString)
        {
            SetConnectionString(connectionString);
            MivaVex.SecurityManager.Base.Utilities.SqlUtilities.DefaultConnectionString = connectionString;
        }
    }
}

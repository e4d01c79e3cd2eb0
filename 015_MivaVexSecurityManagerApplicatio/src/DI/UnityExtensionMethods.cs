/*
 * Registers the application's interfaces and their implementations with a Unity container, in one
 * extension method per area: core services, report generation, service bus, repositories,
 * security, tasks, user actions, alerts, Voyager clients, SaaS infrastructure, policies and the
 * Teams app. Each method adds its registrations to the container it receives and returns that same
 * container, so the calls can be chained. A plain RegisterType entry gets Unity's default
 * transient lifetime, meaning a new instance on every resolution. RegisterSingleton and
 * SingletonLifetimeManager entries share one instance per container. Settings for Cosmos DB, Azure
 * Storage, the distributed mutex and the service bus endpoint come from private helpers. These
 * helpers read Azure Key Vault only when AppConstants.IsSaaSInstallation is true and return null
 * otherwise.
 */
using Microsoft.Extensions.Options;
using MivaVex.Point.AzureServiceBus;
using MivaVex.Point.AzureServiceBus.Options;
using MivaVex.SecurityManager.Application.Bus;
using MivaVex.SecurityManager.Application.Services;
using MivaVex.SecurityManager.Application.SignalR.Notifiers;
using MivaVex.SecurityManager.Application.Utils;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Audit;
using MivaVex.SecurityManager.Base.Interfaces.PermissionsReview;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Activation;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Email.Templates.PermissionsReview.SiteOwner;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.Governance.Factories;
using MivaVex.SecurityManager.Business.Governance.PermissionManagement;
using MivaVex.SecurityManager.Business.LoadingStateService;
using MivaVex.SecurityManager.Business.Mutex;
using MivaVex.SecurityManager.Business.Policies;
using MivaVex.SecurityManager.Business.Policies.Actions;
using MivaVex.SecurityManager.Business.Policies.Actions.Services;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.SaaSComponents;
using MivaVex.SecurityManager.Business.Security;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Business.Services.Implementations.MivaVex.SecurityManager.Business.Data;
using MivaVex.SecurityManager.Business.Subscriptions;
using MivaVex.SecurityManager.Business.Tasks;
using MivaVex.SecurityManager.Business.Tasks.TaskManager;
using MivaVex.SecurityManager.Business.Tasks.Targeting;
using MivaVex.SecurityManager.Business.TeamsApp;
using MivaVex.SecurityManager.Business.Utilities.UserActions;
using MivaVex.SecurityManager.Repository;
using MivaVex.SecurityManager.Repository.AzureStorageInfrastructure;
using MivaVex.SecurityManager.Repository.CosmosDbInfrastructure;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.Application.Security;
using MivaVex.SecurityManager.Business.Alerts;
using MivaVex.SecurityManager.Business.Alerts.Context;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Alerts.MailManager;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Audit.CosmosFieldSelectors;
using MivaVex.SecurityManager.Reports.ReportFactory;
using MivaVex.SecurityManager.Reports.ReportGenerator;
using MivaVex.SecurityManager.Reports.ReportViews;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using MivaVex.SecurityManager.Reports.Export;

namespace MivaVex.SecurityManager.Application.DI
{
    /// <summary>
    /// Static holder for the registration extension methods; it keeps no state of its own, so each
    /// method only changes the container passed in.
    /// </summary>
    public static class UnityExtensionMethods
    {
        /// <summary>
        /// Core application services, with mostly transient lifetimes; the few singletons here are
        /// called out below because their state is shared.
        /// </summary>
        public static IUnityContainer AddPointServices(this IUnityContainer container)
        {
            container.RegisterType<IFilterService, FilterService>();
            // The namespace qualification fixes which IAuditService interface is mapped to
            // CosmosAuditService, since several audit namespaces are imported above.
            container.RegisterType<Business.Audit.IAuditService, CosmosAuditService>();
            container.RegisterType<IAuditRowInfoService, AuditRowInfoService>();
            container.RegisterType<ILoadingStateService, LoadingStateService>();
            container.RegisterType<IObjectIdentityService, ObjectIdentityService>();
            container.RegisterType<IUnifiedGroupsService, UnifiedGroupsService>();
            // SingletonLifetimeManager gives TenantService the same one-instance-per-container
            // lifetime that RegisterSingleton gives further down, so its fields are shared by
            // every consumer.
            container.RegisterType<ITenantService, TenantService>(new SingletonLifetimeManager());
            container.RegisterType<ISharePointObjectService, SharePointObjectService>();
            container.RegisterType<IActionLogsService, ActionLogsService>();            
            container.RegisterType<ISiteService, SiteService>();
            // SettingsService is also held as one shared instance; switching it to transient would
            // give each consumer a separate copy of any state it keeps.
            container.RegisterType<ISettingsService, SettingsService>(new SingletonLifetimeManager());
            container.RegisterType<IAuditSecurityService, AuditSecurityService>();
            container.RegisterType<ISecurityServiceManager, SecurityServiceManager>();
            container.RegisterType<ILicensingService, LicensingService>();
            container.RegisterType<IPrincipalService, PrincipalService>();
            container.RegisterType<IGovernanceService, GovernanceService>();
            container.RegisterType<ISiteOwnerPermissionsReviewReminderService, SiteOwnerPermissionsReviewReminderService>();
            container.RegisterType<ISiteOwnerPermissionsReviewTemplateService, SiteOwnerPermissionsReviewTemplateService>();
            container.RegisterType<IScheduledReportsService, ScheduledReportsService>();
            container.RegisterType<IScheduleReportSetSender, ScheduleReportSetSender>();
            container.RegisterType<IPermissionsReviewPolicyService, PermissionsReviewPolicyService>();
            container.RegisterType<ISystemPrincipalsService, SystemPrincipalsService>();
            container.RegisterType<IEncryptionService, EncryptionService>();
            // Registered as a singleton, so every resolution in this container returns the one
            // ApprovalsAndProvisioningInitializer instance.
            container.RegisterSingleton<IApprovalsAndProvisioningInitializer, ApprovalsAndProvisioningInitializer>();
            container.RegisterType<IUnifiedGroupManagerFactory, UnifiedGroupManagerFactory>();
            container.RegisterType<IPermissionsServiceFactory, PermissionsServiceFactory>();
            container.RegisterType<ILifecycleManagementServiceFactory, LifecycleManagementServiceFactory>();
            container.RegisterType<IAadGroupManagerFactory, AadGroupManagerFactory>();
            container.RegisterType<IPersistedSystemJobService, PersistedSystemJobService>();
            container.RegisterType<ISiteRefreshService, SiteRefreshService>();
            // These four options and notifier services are singletons. Any transient dependency
            // they take in their constructors is captured once and then kept for the life of the
            // container.
            container.RegisterSingleton<ITenantOptionsService, TenantOptionsService>();
            container.RegisterSingleton<IGlobalOptionsService, GlobalOptionsService>();
            container.RegisterSingleton<ITenantNotifier, TenantNotifier>();
            container.RegisterSingleton<IConnectTenantProgressNotifier, ConnectTenantProgressNotifier>();
            return container;
        }

        /// <summary>
        /// Report generation, export and view services, all transient, so each consumer gets fresh
        /// instances.
        /// </summary>
        public static IUnityContainer AddReportGenerationServices(this IUnityContainer container)
        {
            container.RegisterType<IReportGenerationService, ReportGenerationService>();
            container.RegisterType<IReportFactory, ReportFactory>();
            container.RegisterType<IExportService, ExportService>();
            container.RegisterType<IReportViewService, ReportViewService>();
            container.RegisterType<IReportViewJsonProvider, ReportViewJsonProvider>();
            return container;
        }

        /// <summary>
        /// Wires the command bus to Azure Service Bus and the event bus to InMemoryEventBus, with
        /// every registration here held as a singleton.
        /// </summary>
        public static IUnityContainer AddAzureServiceBus(this IUnityContainer container)
        {
            // getServiceBusEndpoint runs now, while this method executes, and not when the
            // provider is resolved, so in a SaaS installation Key Vault is read once at
            // registration. The InjectionConstructor hands that string to the
            // DefaultAzureServiceBusProvider constructor that takes one argument. Outside SaaS the
            // value passed is null.
            container.RegisterSingleton<IAzureServiceBusProvider, DefaultAzureServiceBusProvider>(new InjectionConstructor(new object[] {getServiceBusEndpoint()}));
            container.RegisterSingleton<IServiceBusSubscriptionManager, ServiceBusSubscriptionManager>();

            // AppConstants.IsBeAppService is read once here, so exactly one ICommandBusOptions
            // implementation is registered. Changing the flag later has no effect on this
            // container.
            if (AppConstants.IsBeAppService)
            {
                container.RegisterSingleton<ICommandBusOptions, BEAppServiceCommandBusOptions>();                
            }
            else
            {
                container.RegisterSingleton<ICommandBusOptions, FEAppServiceCommandBusOptions>();
            }

            // If CommandBusServiceBus takes ICommandBusOptions in its constructor, it receives
            // whichever options class the branch above registered.
            container.RegisterSingleton<ICommandBus, CommandBusServiceBus>();
            // As a singleton, one InMemoryEventBus instance is shared by all publishers and
            // subscribers that resolve IEventBus from this container.
            container.RegisterSingleton<IEventBus, InMemoryEventBus>();            
            return container;
        }

        /// <summary>
        /// Every repository is transient, so each resolving service gets its own repository
        /// instance.
        /// </summary>
        public static IUnityContainer AddRepositories(this IUnityContainer container)
        {
            container.RegisterType<ISitesRepository, SitesRepository>();
            container.RegisterType<IUnifiedGroupsRepository, UnifiedGroupsRepository>();
            container.RegisterType<IPrincipalRepository, PrincipalRepository>();
            container.RegisterType<ISharePointObjectsRepository, SharePointObjectsRepository>();
            container.RegisterType<IReportRepository, ReportRepository>();
            container.RegisterType<ISecurityRepository, SecurityRepository>();
            container.RegisterType<ITenantRepository, TenantRepository>();
            container.RegisterType<IUserActionLogsRepository, UserActionLogsRepository>();
            container.RegisterType<IAnalyticsRepository, AnalyticsRepository>();
            container.RegisterType<ISecurityGroupsRepository, SecurityGroupsRepository>();
            container.RegisterType<IEmailRepository, EmailRepository>();
            container.RegisterType<ISubscriptionsRepository, SubscriptionsRepository>();
            container.RegisterType<IIndexStatsRepository, IndexStatsRepository>();
            container.RegisterType<IPermissionsReviewPolicyRepository, PermissionsReviewPolicyRepository>();
            container.RegisterType<ILicensesRepository, LicensesRepository>();
            container.RegisterType<ITenantOptionsRepository, TenantOptionsRepository>();
            container.RegisterType<IGlobalOptionsRepository, GlobalOptionsRepository>();
            container.RegisterType<ICrawlProvisioningResourceCacheRepository, CrawlProvisioningResourceCacheRepository>();
            container.RegisterType<IPersistedSystemJobRepository, PersistedSystemJobRepository>();
            
            return container;
        }

        /// <summary>
        /// Token validation and security context services; all of them are singletons, so they must
        /// not keep per-request state in fields.
        /// </summary>
        public static IUnityContainer AddSecurity(this IUnityContainer container)
        {
            container.RegisterSingleton<IValidAudiencesService, ValidAudiencesService>();
            container.RegisterSingleton<IJwtValidator, JwtValidator>();
            container.RegisterSingleton<IPointSecurityContextFactory, PointSecurityContextFactory>();
            container.RegisterSingleton<IPointRolesService, PointRolesService>();
            container.RegisterSingleton<IPointUserService, PointUserService>();
            
            return container;
        }

        /// <summary>
        /// Task services are all transient.
        /// </summary>
        public static IUnityContainer AddTasks(this IUnityContainer container)
        {
            // The Base.Interfaces.Repositories qualification selects the ITaskRepository interface
            // that TaskRepository fulfils.
            container.RegisterType<Base.Interfaces.Repositories.ITaskRepository, TaskRepository>();
            container.RegisterType<ITaskSiteTargetService, TaskSiteTargetService>();
            container.RegisterType<ITaskService, TaskService>();
            container.RegisterType<ITaskManagerFactory, TaskManagerFactory>();
            container.RegisterType<IPermissionsReviewAuditService, PermissionsReviewAuditService>();

            return container;
        }

        /// <summary>
        /// UserActionHelper and the context resolver are shared singletons, while the progress
        /// notifier is created fresh for each resolution.
        /// </summary>
        public static IUnityContainer AddActions(this IUnityContainer container)
        {
            container.RegisterSingleton<IUserActionHelper, UserActionHelper>();
            container.RegisterType<IUserActionsProgressNotifierService, UserActionsProgressNotifierService>();
            container.RegisterSingleton<IUserActionContextResolverService, UserActionContextResolverService>();

            return container;
        }

        /// <summary>
        /// Alert services; only AlertFactory is a singleton, and the remaining registrations are
        /// transient.
        /// </summary>
        public static IUnityContainer AddAlerts(this IUnityContainer container)
        {
            container.RegisterSingleton<IAlertFactory, AlertFactory>();
            container.RegisterType<IAlertExecutorFactory, AlertExecutorFactory>();
            container.RegisterType<IAlertRepository, AlertRepository>();
            container.RegisterType<IAlertService, AlertService>();
            container.RegisterType<IAlertHistoryService, AlertHistoryService>();
            container.RegisterType<IAlertPrincipalService, AlertPrincipalService>();
            container.RegisterType<IAlertMailManager, AlertMailManager>();
            container.RegisterType<IAlertContextFactory, AlertContextFactory>();
            return container;
        }

        /// <summary>
        /// The client factory is transient, while the report multiplexing service is one shared
        /// instance.
        /// </summary>
        public static IUnityContainer AddVoyager(this IUnityContainer container)
        {   
            container.RegisterType<IVoyagerServiceClientFactory, VoyagerServiceClientFactory>();
            container.RegisterSingleton<IVoyagerReportMultiplexingService, VoyagerReportMultiplexingService>();

            return container;
        }

        /// <summary>
        /// Cosmos DB, Key Vault, Azure Storage, distributed mutex and telemetry registrations.
        /// Their option objects come from the private helpers below.
        /// </summary>
        public static IUnityContainer AddSassInfrastructure(this IUnityContainer container)
        {
            // The lambda is registered, not its result, so getCosmosDbOptions and its Key Vault
            // read run only when IOptions<CosmosDbOptions> is resolved, not while this method
            // runs.
            container.RegisterFactory<IOptions<CosmosDbOptions>>(o => Options.Create(getCosmosDbOptions()));
            container.RegisterType<ICosmosDbInitializer, CosmosDbInitializer>();
            container.RegisterType<IFieldSelectorFactory, CosmosFieldSelectorFactory>();
            container.RegisterType<IAuditDataMapper, CosmosAuditMapper>();
            container.RegisterType<ICosmosAuditLogRepository, CosmosAuditLogRepository>();
            // The accessor is a singleton, so the one instance is reused by the transient
            // repositories and mappers that resolve it.
            container.RegisterSingleton<ICosmosDbAccessor, CosmosDbAccessor>();
            container.RegisterType<IAzureKeyVaultManager, AzureKeyVaultManager>();
            container.RegisterType<IExceptionHandlerConfiguration, ExceptionHandlerConfiguration>();
            // Same deferred pattern as the Cosmos DB options: the Azure Storage settings are read
            // from Key Vault at resolution time, and only for a SaaS installation.
            container.RegisterFactory<IOptions<AzureStorageOptions>>(o => Options.Create(getAzureStorageOptions()));
            container.RegisterType<IFileStorageRepository, AzureFileStorageRepository>();
            // Mutex options are deferred in the same way and are null outside SaaS.
            container.RegisterFactory<IOptions<DistributedMutexOptions>>(o => Options.Create(getDistributedMutexOptions()));
            container.RegisterType<IDistributedMutexJobRunner, DistributedMutexJobRunner>();
            // Telemetry service and client accessor are singletons and are shared across the
            // container.
            container.RegisterSingleton<IApplicationTelemetryService, ApplicationTelemetryService>();
            container.RegisterSingleton<IApplicationInsightsTelemetryClientAccessor, ApplicationInsightsTelemetryClientAccessor>();

            return container;
        }

        /// <summary>
        /// Builds a new AzureKeyVaultManager with its parameterless constructor instead of
        /// resolving IAzureKeyVaultManager, then passes it to CosmosDbOptions.GetInstance. Outside
        /// SaaS the result is null.
        /// </summary>
        private static CosmosDbOptions getCosmosDbOptions()
        {
            if (AppConstants.IsSaaSInstallation)
            {
                var azureKeyVaultManager = new AzureKeyVaultManager();
                return CosmosDbOptions.GetInstance(azureKeyVaultManager);
            }

            return null;
        }

        /// <summary>
        /// Same flow as getCosmosDbOptions, but for AzureStorageOptions.GetInstance.
        /// </summary>
        private static AzureStorageOptions getAzureStorageOptions()
        {
            if (AppConstants.IsSaaSInstallation)
            {
                var azureKeyVaultManager = new AzureKeyVaultManager();
                return AzureStorageOptions.GetInstance(azureKeyVaultManager);
            }

            return null;
        }

        /// <summary>
        /// Unlike the options helpers, returns a single secret string, looked up by the name in
        /// AppConstants.ServiceBusEndpointKeyName, rather than an options object.
        /// </summary>
        private static string getServiceBusEndpoint()
        {
            if (AppConstants.IsSaaSInstallation)
            {
                var azureKeyVaultManager = new AzureKeyVaultManager();
                return azureKeyVaultManager.GetSecretValue(AppConstants.ServiceBusEndpointKeyName);
            }

            return null;
        }

        /// <summary>
        /// Same flow as the other option helpers, but for DistributedMutexOptions.GetInstance; the
        /// result is null when the installation is not SaaS.
        /// </summary>
        private static DistributedMutexOptions getDistributedMutexOptions()
        {
            if (AppConstants.IsSaaSInstallation)
            {
                var azureKeyVaultManager = new AzureKeyVaultManager();
                return DistributedMutexOptions.GetInstance(azureKeyVaultManager);
            }

            return null;
        }  

        /// <summary>
        /// Policy enforcement, action and violation services, all transient.
        /// </summary>
        public static IUnityContainer AddPolicies(this IUnityContainer container)
        {
            container.RegisterType<IPolicyEnforcementRepository, PolicyEnforcementRepository>();
            container.RegisterType<IPolicyManagerFactory, PolicyManagerFactory>();
            container.RegisterType<IPolicyActionService, PolicyActionService>();            
            container.RegisterType<IPolicyActionProgressNotifierService, PolicyActionProgressNotifierService>();
            container.RegisterType<IPolicyActionManagerFactory, PolicyActionManagerFactory>();
            container.RegisterType<IPolicyEnforcementService, PolicyEnforcementService>();
            container.RegisterType<IPolicyViolationService, PolicyViolationService>();
            container.RegisterType<IPolicyResolversService, PolicyResolversService>();
            return container;
        }

        /// <summary>
        /// A single transient registration for the Teams app deployment service.
        /// </summary>
        public static IUnityContainer AddTeamsApp(this IUnityContainer container)
        {
            container.RegisterType<ITeamsAppDeployService, TeamsAppDeployService>();
            return container;
        }
    }
}

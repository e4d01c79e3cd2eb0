/*
 * Builds and returns the application's Unity container by registering every service the program
 * resolves. Direct registrations come first: job factories, shared singletons, the decorated
 * action filters, the Graph client factories and the AutoMapper mapper. After those, the Add*
 * extension calls and each worker's RegisterUnityContainer add their own mappings. Unity lets a
 * later registration of the same type and name replace an earlier one, so changing the order of
 * calls can change which mapping wins. The one container instance is passed to every registration
 * step and then returned to the caller.
 */
using MivaVex.SecurityManager.ApplicationServices.Services;
using MivaVex.Point.Infrastructure.Shared;
using MivaVex.Point.Provisioning.Infrastructure;
using MivaVex.Point.Approvals.Infrastructure;
using MivaVex.Point.Notifications.Infrastructure;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes.Contracts;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes.Decorators;
using MivaVex.SecurityManager.Application.SystemJobs;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Email;
using MivaVex.SecurityManager.Business.Email.Templates;
using MivaVex.SecurityManager.Business.Governance.SharePointCrawlerFactory;
using MivaVex.SecurityManager.Business.SystemJobs;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using MivaVex.SecurityManager.SPO.Tenants;
using Unity;
using Unity.Injection;
using Unity.Lifetime;

namespace MivaVex.SecurityManager.Application.DI
{
    public class CompositionRoot
    {
        public static IUnityContainer Configure()
        {
            // This single instance is handed to HttpDependencyResolver, to every Add* call and to
            // every RegisterUnityContainer call, and is then returned.
            var unity = new UnityContainer();

            // No lifetime manager is given, so Unity builds a new JobFactory and JobManager on
            // each resolve.
            unity.RegisterType<IJobFactory, JobFactory>();
            unity.RegisterType<IJobManager, JobManager>();

            // The resolver gets the container while it is still being filled, so it sees whatever
            // is registered later in this method as well.
            unity.RegisterInstance<HttpDependencyResolver>(new HttpDependencyResolver(unity));
            unity.RegisterSingleton<DatabaseManager>();
            unity.RegisterSingleton<ConfigurationHubNotifier>();
            unity.RegisterSingleton<ScannerHubNotifier>();
            unity.RegisterSingleton<SecurityManagerApplication>();

            unity.RegisterSingleton<Base.IDateTimeProvider, Base.DefaultDateTimeProvider>();
            unity.RegisterSingleton<IEmailSenderFactory, EmailSenderFactory>();

            // The concrete filter is registered under a name and the decorator becomes the unnamed
            // default. The decorator's constructor receives the filter resolved by that name, so
            // an unnamed resolve returns the decorator wrapping the filter.
            unity.RegisterType<IActionFilter<OnlyGAPolicyAttribute>, GAPolicyActionFilter>(
                "GAPolicyActionFilter");
            unity.RegisterType<IActionFilter<OnlyGAPolicyAttribute>, ActionFilterDecorator<OnlyGAPolicyAttribute>>(
                new InjectionConstructor(
                    new ResolvedParameter(typeof(GAPolicyActionFilter), "GAPolicyActionFilter")));

            unity.RegisterType<IActionFilter<LicenseStatusAttribute>, LicenseStatusActionFilter>(
                "LicenseStatusActionFilter");
            unity.RegisterType<IActionFilter<LicenseStatusAttribute>, ActionFilterDecorator<LicenseStatusAttribute>>(
                new InjectionConstructor(
                    new ResolvedParameter(typeof(LicenseStatusActionFilter), "LicenseStatusActionFilter")));

            // This filter is registered only under a name, so an unnamed Resolve of
            // IAuthorizationFilter will not return it; it is reached by that name or through
            // ResolveAll.
            unity.RegisterType<System.Web.Http.Filters.IAuthorizationFilter, ApiControllers.Attributes.DynamicPolicyActionFilter>(
                "DynamicPolicyActionFilter");

            // PerThreadLifetimeManager keeps one IHttpClientFactory for each thread, so two
            // threads get different instances.
            unity.RegisterType<IHttpClientFactory, GraphHttpClientFactory>(new PerThreadLifetimeManager());
            unity.RegisterSingleton<IGraphServiceClientFactory, GraphServiceClientFactory>();

            // The mapper configuration runs once, here, and the resulting instance is shared by
            // every resolve.
            unity.RegisterInstance<AutoMapper.IMapper>(AutoMapperConfig.ConfigureMapper());

            unity.AddSecurity();
            unity.AddRepositories();
            unity.AddPointServices();
            unity.AddReportGenerationServices();
            unity.AddAzureServiceBus();
            unity.AddTasks();
            unity.AddActions();
            unity.AddAlerts();
            unity.AddVoyager();
            unity.AddPolicies();
            unity.AddBasicInfrastructure();
            unity.AddProvisioning();
            unity.AddApprovals();
            unity.AddNotifications();
            unity.AddTeamsApp();
            unity.AddSassInfrastructure();

            unity.RegisterType<ISharePointCrawlerFactory, SharePointCrawlerFactory>();

            ManagementConfigurationCache.RegisterUnityContainer(unity);
            AutoDiscoverWorker.Startup.RegisterUnityContainer(unity);
            ExportQueueWorker.Startup.RegisterUnityContainer(unity);
            Office365GroupsWorker.Startup.RegisterUnityContainer(unity);
            Office365UsersWorker.Startup.RegisterUnityContainer(unity);
            Office365UsersWorker.GlobalAdminWorker.Startup.RegisterUnityContainer(unity);
            SharePointWorker.Startup.RegisterUnityContainer(unity);
            TaskMaster.Startup.RegisterUnityContainer(unity);
            UnusedContentWorker.Startup.RegisterUnityContainer(unity);
            // Once a process: a second call throws.
            SPO.Graph.GraphLoaders.GraphLoaderFactory.RegisterUnityContainer(unity);
            // An existing static instance is registered, so code that resolves IAnalyticsMonitor
            // and code that reads AnalyticsMonitor.Monitor directly use the same object.
            unity.RegisterInstance<Business.FeatureUsage.IAnalyticsMonitor>(Business.FeatureUsage.AnalyticsMonitor.Monitor);

            unity.RegisterSingleton<Base.Email.IEmailTemplateProvider, EmailTemplateProvider>();

            unity.RegisterSingleton<ITenantPropertiesCache, TenantPropertiesCache>();

            return unity;
        }
    }
}

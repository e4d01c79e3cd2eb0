/*
 * Runs the application's two startup paths, one for the web-facing host and one for background
 * processing, and records their outcome in a shared initialization state. Each path stores the
 * state, stops when no database is configured, runs the business startup setup, then configures
 * licensing, Azure storage resources, message handlers and workers before marking the state
 * initialized. An exception marks it faulted instead. The state object holds flags, an optional
 * fault message, the last reported database state and a wait handle that is signalled on either
 * outcome, so callers can block until startup ends.
 */
using MivaVex.SecurityManager.Application.SignalR;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.DTO.SystemJob;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Utilities.TrackingProgress;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Database;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.LogsStorage;
using MivaVex.SecurityManager.Business.Security;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.SystemJobs;
using MivaVex.SecurityManager.Business.SystemJobs.Helpers;
using MivaVex.SecurityManager.Business.SystemJobs.Jobs;
using MivaVex.SecurityManager.Repository.CosmosDbInfrastructure;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.SecurityManager.SharePointWorker;
using MivaVex.SecurityManager.TaskMaster;
using MivaVex.SecurityManager.WorkerUtils.Database;

using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using MivaVex.SecurityManager.Application.Bus;
using MivaVex.SecurityManager.Application.Bus.WorkerHandlers;
using MivaVex.SecurityManager.Base.CustomerManagementService;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.Tenants;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using Unity;
using OptionIDEnum = MivaVex.SecurityManager.Business.Enums.OptionIDEnum;

namespace MivaVex.SecurityManager.Application
{
    public partial class SecurityManagerApplication
    {
        /// <summary>
        /// Static, so the latest state passed to either start method is what InitializationState
        /// exposes process-wide. The constructor resets it to null until a start method runs.
        /// </summary>
        private static ApplicationInitializationState _applicationInitializationState;
        public static IApplicationInitializationState InitializationState => _applicationInitializationState;
        private readonly JobManager _jobManager;
        private readonly IUnityContainer _unityContainer;
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly IApplicationTelemetryService _applicationTelemetryService;
        private static Microsoft.ApplicationInsights.TelemetryClient _aiClient;

        public SecurityManagerApplication(JobManager jobManager, IUnityContainer unityContainer, 
            IGlobalOptionsService globalOptionsService, 
            IApplicationTelemetryService applicationTelemetryService)
        {
            _jobManager = jobManager;
            _unityContainer = unityContainer;
            _globalOptionsService = globalOptionsService;
            _applicationTelemetryService = applicationTelemetryService;
            _applicationInitializationState = null;
        }

        /// <summary>
        /// Entry point for the web-facing host. It shares the database check and business setup
        /// with StartApplication's background counterpart, then continues with onAppStartUp.
        /// </summary>
        public void StartApplication(ApplicationInitializationState applicationInitializationState)
        {
            _applicationInitializationState = applicationInitializationState;

            // This early return neither sets initialized nor faulted. The state stays Initializing
            // and this path does not signal its wait handle.
            if (!AppProperties.IsDbConfigured())
            {
                return;
            }

            var startup = new Business.Startup();
            startup.Setup();
            onAppStartUp();
        }

        /// <summary>
        /// Entry point for background processing. After the same database check and business setup
        /// it runs onBackgroundStartup, which configures jobs and workers.
        /// </summary>
        public void StartBackgroundProcesses(ApplicationInitializationState applicationInitializationState)
        {
            _applicationInitializationState = applicationInitializationState;

            if (!AppProperties.IsDbConfigured())
            {
                return;
            }

            var startup = new Business.Startup();
            startup.Setup();
            onBackgroundStartup();
        }

        private void initValidAudiences()
        {
            //initializes known audiences
            var securityService = _unityContainer.Resolve<IValidAudiencesService>();
            securityService.InitValidAudiences().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Steps run strictly in sequence, and the first exception skips every later one and faults
        /// the state. SetInitialized is reached only if all steps, including saving host data,
        /// finished without throwing.
        /// </summary>
        private void onAppStartUp()
        {
            try
            {
                // Registers the application's SignalR assembly locator in the global resolver
                // before any handlers are configured.
                GlobalHost.DependencyResolver.Register(typeof(IAssemblyLocator), () => new SignalR.SignalRAssemblyLocator());
                Bus.WorkerHandlers.ResetLicenseHandler.ConfigureForHost(_unityContainer);

                // Catches and logs its own errors, so a failed license refresh does not fault
                // startup.
                refreshLicenseState(); 

                Business.FeatureUsage.AnalyticsMonitor.Monitor.Start(forceStart: true);
                _aiClient = ApplicationInsightsMonitor.Monitor;

                // Unlike the license refresh, an exception here aborts the rest of startup and
                // faults the state.
                initializeAzureResources();

                //Setup handlers here and usage for non-accessible classes or wrapper
                SharePointWorkerHandler.Configure();

                //Configure for office groups service
                Office365GroupWorkerHandler.Configure();

                //Configure for export processing
                MivaVex.SecurityManager.ExportQueueWorker.Startup.Configure();
                
                WorkerHandlerConfiguration.Configure(_unityContainer);

                initValidAudiences();

                // Blocks on the async save of host processor count and SKU into global options.
                saveHostFuData().GetAwaiter().GetResult();

                _applicationInitializationState.SetInitialized(); 
            }
            catch (Exception e)
            {
                _applicationInitializationState.SetFaulted("This is from catch block: " + e.Message);
                LogManager.WriteException(e);
            }
        }

        /// <summary>
        /// The two updates run one after another; if the first throws, the second is skipped and
        /// the exception reaches the caller's catch.
        /// </summary>
        private async Task saveHostFuData()
        {
            await _globalOptionsService.UpdateOption(OptionIDEnum.HostAppNumberOfProcessors, AzureResourceDataHelper.GetNumberOfProcessors());
            await _globalOptionsService.UpdateOption(OptionIDEnum.HostAppSku, AzureResourceDataHelper.GetWebSiteSku());
        }

        /// <summary>
        /// Unlike the host path, this sets the worker database connection string and command
        /// timeout before any job or worker is configured. It also marks the state initialized
        /// before analytics start and audiences are loaded.
        /// </summary>
        private void onBackgroundStartup()
        {
            try
            {
                refreshLicenseState();

                initializeAzureResources();

                WorkerUtils.Database.DatabaseManager.SetConnectionString(AppProperties.ConnectionString);

                // One timeout read from global options is applied to both the worker database
                // manager and the entity context default, so both data paths share the same SQL
                // command timeout.
                var commandTimeout = _globalOptionsService.GetOption_Integer(OptionIDEnum.SqlCommandTimeout).GetAwaiter().GetResult();
                WorkerUtils.Database.DatabaseManager.SetCommandTimeout(commandTimeout);
                SSMEntities.DefaultCommandTimeout = commandTimeout;

                //Configure for settingsUpdate subscription
                SettingsUpdateHandler.Configure(_unityContainer);

                //Configure for license reset
                ResetLicenseHandler.ConfigureForBackground(_unityContainer);

                ensureSystemJobs();

                ensureWorkers();

                ensureConfiguration();

                _applicationInitializationState.SetInitialized();

                // Analytics and Application Insights start only after initialization is reported
                // here, whereas the host path starts them before Azure resources are ensured.
                Business.FeatureUsage.AnalyticsMonitor.Monitor.Start(forceStart: true);
                _aiClient = ApplicationInsightsMonitor.Monitor;

                initValidAudiences();
            }
            catch (Exception e)
            {
                _applicationInitializationState.SetFaulted("This is from catch block: " + e.Message);
                LogManager.WriteException(e);
            }
        }

        private void ensureConfiguration()
        {
            try
            {
                // Sets the process-wide TLS version for connections made through
                // ServicePointManager. The verbose-logging read shares this try, so if it fails
                // only a log entry results and startup continues.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // ProtocolConfig
                LogManager.VerboseLoggingEnabled = _globalOptionsService.GetOption_Bool(OptionIDEnum.VerboseLoggingEnabled).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                LogManager.WriteException(e, "Failed to setup event log configuration.");
            }
        }

        /// <summary>
        /// Calls EnsureJobs on the persisted job service before looking up the requested job, then
        /// asks the job manager to make sure that job is executing.
        /// </summary>
        public void ReEnsureSystemJob(PersistedJobTypeEnum job)
        {
            var systemJobService = _unityContainer.Resolve<IPersistedSystemJobService>();

            systemJobService.EnsureJobs();

            var persistedJob = systemJobService.GetPersistedJob(job);

            _jobManager.EnsureJobExecuting(persistedJob);
        }

        /// <summary>
        /// Failures are logged and swallowed, so both startup paths continue without the refresh.
        /// </summary>
        private void refreshLicenseState()
        {
            try
            {
                var licenseService = _unityContainer.Resolve<ILicensingService>();
                licenseService.CheckAndUpdateExistingLicense();
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Failed to refresh license status on startup");
            }
        }

        /// <summary>
        /// Passes every configuration currently held in the management configuration cache to the
        /// Cosmos DB initializer, then ensures the file storage share client. Both startup paths
        /// call this, and any exception from it faults startup.
        /// </summary>
        private void initializeAzureResources()
        {
            var activeConfigs = ManagementConfigurationCache.Instance.PropertyConfigurationDictionary.Values.ToList();
            
            // ensure tables and queues
            var cosmosDbInitializer = _unityContainer.Resolve<ICosmosDbInitializer>();
            cosmosDbInitializer.Init(activeConfigs);

            // ensure containers
            var fileStorageRepository = _unityContainer.Resolve<IFileStorageRepository>();
            fileStorageRepository.EnsureShareClient();
        }
        
        /// <summary>
        /// Configures each worker's startup in turn and only then starts the task master publisher
        /// resolved from the container.
        /// </summary>
        private void ensureWorkers()
        {
            Office365UsersWorker.Startup.Configure();
            Office365UsersWorker.GlobalAdminWorker.Startup.Configure();
            Office365GroupsWorker.Startup.Configure();
            // SPO workers in the subscriptions
            SharePointWorker.Startup.Configure();

            AutoDiscoverWorker.Startup.Configure();

            TaskMaster.Startup.Configure();

            UnusedContentWorker.Startup.Configure();
            
            _unityContainer.Resolve<TaskMasterPublisher>().StartService();
        }

        /// <summary>
        /// Releases log storage, stops analytics without clearing, and flushes both telemetry
        /// clients. It then blocks the calling thread for five seconds.
        /// </summary>
        public void Dispose()
        {
            LogsStorageManager.ReleaseResources();
            Business.FeatureUsage.AnalyticsMonitor.Monitor.Stop(clear: false);
            _aiClient?.Flush();
            _applicationTelemetryService.Flush();
            Task.Delay(5000).Wait(); //some time to send telemetry data
        }

        #region MyRegion

        private IJob js()
        {
            return new RefreshJobSchedulesJob(_jobManager);
        } 
        #endregion

        /// <summary>
        /// Adapts a plain callback to IProgress. Report invokes the callback directly on the
        /// reporting thread, so each database state reaches SetDbState synchronously.
        /// </summary>
        internal class DbEnsureProgress : IProgress<DatabaseStateEnum>
        {
            private readonly Action<DatabaseStateEnum> _report;

            public DbEnsureProgress(Action<DatabaseStateEnum> report)
            {
                _report = report;
            }

            public void Report(DatabaseStateEnum value)
            {
                _report.Invoke(value);
            }
        }

        /// <summary>
        /// Starts as Initializing with an Undefined database state. Either SetInitialized or
        /// SetFaulted ends that phase and signals the wait handle.
        /// </summary>
        public class ApplicationInitializationState : IApplicationInitializationState
        {
            /// <summary>
            /// A manual-reset event stays signalled once set, so every waiter, including one that
            /// arrives after startup ended, is released.
            /// </summary>
            private System.Threading.ManualResetEvent _manualResetEvent = new ManualResetEvent(false);
            
            public ApplicationInitializationState()
            {
                InitializedWaitHandle = _manualResetEvent;
                Initializing = true;
                DatabaseState = DatabaseStateEnum.Undefined;
            }

            public bool Initializing { get; private set; }
            public bool Initialized { get; private set; }
            public bool FaultedOnStart { get; private set; }
            
            /// <summary>
            /// <para>First valid state of the database is 'NoDatabase'</para>
            /// <para>Initial value is undefined</para>
            /// </summary>
            public DatabaseStateEnum DatabaseState { get; private set; }
            public System.Threading.WaitHandle InitializedWaitHandle { get; private set; }
            
            public string FaultMessage { get; set; }
            
            public void SetInitialized()
            {
                Initializing = false;
                Initialized = true;
                _manualResetEvent.Set();
            }

            /// <summary>
            /// FaultMessage becomes null when no argument is passed. A call after SetInitialized
            /// clears Initialized again.
            /// </summary>
            public void SetFaulted(string faultMessage = null)
            {
                Initializing = false;
                Initialized = false;
                FaultedOnStart = true;
                FaultMessage = faultMessage;
                _manualResetEvent.Set();
            }

            /// <summary>
            /// Only records the value; it neither signals the wait handle nor changes the other
            /// flags.
            /// </summary>
            public void SetDbState(DatabaseStateEnum dbState)
            {
                DatabaseState = dbState;
            }
        }
    }
}

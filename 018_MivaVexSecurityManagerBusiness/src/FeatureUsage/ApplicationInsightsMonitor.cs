/*
 * Sets up one shared Application Insights telemetry client on first use and sends feature usage
 * through it as events or metrics. Telemetry is disabled when the feature-usage option is false,
 * and the option's default is used when reading it throws. When enabled, collection modules start
 * and a processor chain runs in this order: Live Metrics, metric extraction, adaptive sampling, a
 * filter, then exception processing. The filter drops cancellation exceptions and empty or fast
 * SQL calls, and stamps each remaining item with the client's user and global properties, which
 * SetGlobalProperties fills from Countly user details.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.DataContracts;
using CountlySDK.CountlyCommon;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.ApplicationInsights.DependencyCollector;
using Microsoft.ApplicationInsights.WindowsServer;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
using Microsoft.ApplicationInsights.Web;
using MivaVex.SecurityManager.Repository;
using MivaVex.SecurityManager.Business.Services.Implementations;
using MivaVex.SecurityManager.Business.FeatureUsage.Helpers;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Business.Enums;
using Microsoft.ApplicationInsights.Extensibility.PerfCounterCollector.QuickPulse;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;

namespace MivaVex.SecurityManager.Business.FeatureUsage
{
    public class ApplicationInsightsMonitor
    {
        /// <summary>
        /// Stays null until Monitor is first read, then holds the one client used by every member
        /// here and by DefaultSqlFilter.
        /// </summary>
        private static TelemetryClient _client;

        public static TelemetryClient Monitor
        {
            get
            {
                // configureClient assigns _client near its end, so later reads skip configuration
                // and return the same client.
                if (_client == null)
                {
                    configureClient();

                }

                return _client;
            }
        }

        public static void SetGlobalProperties()
        {
            // The Countly user details are turned into JSON text and mapped onto
            // CountlyUserDetails by the keys name, organization, username and custom.
            var userDetails = JsonConvert.DeserializeObject<CountlyUserDetails>(CountlyBase.UserDetails.ToString());
            // Custom entries are copied first, so a custom key such as "Tenant Id" is overwritten
            // by the fixed assignments below.
            foreach (var custom in userDetails.Custom)
            {
                Monitor.Context.GlobalProperties[custom.Key] = custom.Value;
            }

            // The chained assignment gives "Display Name" and "Organization" the same organization
            // value.
            Monitor.Context.GlobalProperties["Organization"] = Monitor.Context.GlobalProperties["Display Name"] = userDetails.Organization;
            Monitor.Context.GlobalProperties["Tenant Id"] = userDetails.Username;
            // User.Id gets the name while AuthenticatedUserId gets the organization;
            // DefaultSqlFilter copies both onto each item it forwards.
            Monitor.Context.User.Id = userDetails.Name;
            Monitor.Context.User.AuthenticatedUserId = userDetails.Organization;
        }

        public static void TrackCountlyEvent(TrackedFeature feature)
        {
            // A null Value sends a plain event, while a value such as 3.5 sends a metric named
            // after the event with value 3.5; segmentation becomes properties either way.
            if (feature.Value == null)
            {
                var featureEvent = new EventTelemetry(feature.EventName);
                foreach (var item in feature.SegmentationInfo)
                {
                    featureEvent.Properties[item.Key] = item.Value;
                }
                Monitor.TrackEvent(featureEvent);
            }
            else
            {
                var metric = new MetricTelemetry(feature.EventName, feature.Value.Value);
                foreach (var item in feature.SegmentationInfo)
                {
                    metric.Properties[item.Key] = item.Value;
                }
                Monitor.TrackMetric(metric);
            }
        }

        private static void configureClient()
        {
            bool? featureUsageEnabled;
            try {
                // Blocks on the asynchronous option read; any exception falls through to the
                // option's default value.
                featureUsageEnabled = globalOptionsService().GetOption_Bool(OptionIDEnum.FeatureUsageEnabled).GetAwaiter().GetResult();
            }
            catch
            {
                featureUsageEnabled = (bool)globalOptionsService().GetDefaultOption(OptionIDEnum.FeatureUsageEnabled);
            }
            TelemetryConfiguration configuration = TelemetryConfiguration.CreateDefault();
            configuration.InstrumentationKey = ApplicationInsightsConfiguration.InstrumentationKey;
            // The client is still built when usage is off, so TrackEvent and TrackMetric stay
            // callable even though DisableTelemetry is set.
            configuration.DisableTelemetry = !(bool)featureUsageEnabled;
            configuration.TelemetryChannel = new ServerTelemetryChannel();
            configuration.TelemetryInitializers.Add(new HttpDependenciesParsingTelemetryInitializer());
            configuration.TelemetryInitializers.Add(new AzureRoleEnvironmentTelemetryInitializer());
            configuration.TelemetryInitializers.Add(new BuildInfoConfigComponentVersionTelemetryInitializer());
            configuration.TelemetryInitializers.Add(new WebTestTelemetryInitializer());
            configuration.TelemetryInitializers.Add(new SyntheticUserAgentTelemetryInitializer());
            configuration.TelemetryInitializers.Add(new ClientIpHeaderTelemetryInitializer());
            configuration.TelemetryInitializers.Add(new AzureAppServiceRoleNameFromHostNameHeaderInitializer());
            configuration.TelemetryInitializers.Add(new OperationNameTelemetryInitializer());
            configuration.TelemetryInitializers.Add(new OperationCorrelationTelemetryInitializer());
            configuration.TelemetryInitializers.Add(new UserTelemetryInitializer());
            configuration.TelemetryInitializers.Add(new AuthenticatedUserIdTelemetryInitializer());
            configuration.TelemetryInitializers.Add(new AccountIdTelemetryInitializer());
            configuration.TelemetryInitializers.Add(new SessionTelemetryInitializer());
            configuration.TelemetryInitializers.Add(new RoleTelemetryInitializer());

            // Modules and the processor chain, including DefaultSqlFilter, are set up only when
            // feature usage is enabled.
            if ((bool)featureUsageEnabled)
            {
                initializeModules(configuration);
            }

            _client = new TelemetryClient(configuration);
            _client.Context.Component.Version = AppProperties.ApplicationVersion.ToString();
            // Device.Id and User.AccountId both take the Countly device id.
            _client.Context.Device.Id = _client.Context.User.AccountId = CountlyConfiguration.DeviceId;
        }

        private static GlobalOptionsService globalOptionsService()
        {
            // Each call builds a fresh mapper, repository and service, so the catch path above
            // builds a second set.
            IGlobalOptionsRepository globalOptionsRepo = new GlobalOptionsRepository(AutoMapperConfig.ConfigureMapper());
            return new GlobalOptionsService(globalOptionsRepo, new DefaultDateTimeProvider());
        }

        private static void initializeModules(TelemetryConfiguration configuration)
        {
            // Dependency tracking module
            var dependencyModule = new DependencyTrackingTelemetryModule();
            // enable SQL command
            dependencyModule.EnableSqlCommandTextInstrumentation = true;
            // initialize module
            dependencyModule.Initialize(configuration);

            // Heartbeats module
            var heartbeatModule = new AppServicesHeartbeatTelemetryModule();
            // initialize module
            heartbeatModule.Initialize(configuration);

            // AzureInstanceMetadataTelemetryModule
            var azureInstanceMetadataModule = new AzureInstanceMetadataTelemetryModule();
            azureInstanceMetadataModule.Initialize(configuration);

            // Unhandled exception telemetry module
            var unhandledExceptionModule = new UnhandledExceptionTelemetryModule();
            unhandledExceptionModule.Initialize(configuration);

            // Unobserved exception telemetry module
            var unobservedExceptionModule = new UnobservedExceptionTelemetryModule();
            unobservedExceptionModule.Initialize(configuration);

            // Request tracking module
            var webDependencyModule = new RequestTrackingTelemetryModule();
            webDependencyModule.Initialize(configuration);

            // Exception tracking module
            var exceptionModule = new ExceptionTrackingTelemetryModule();
            exceptionModule.Initialize(configuration);

            // Set by the first lambda only when Build runs, and registered with the Live Metrics
            // module after Build.
            QuickPulseTelemetryProcessor quickPulseProcessor = null;

            // Processors receive items in the order they are added, so Live Metrics sees every
            // item before sampling and filtering drop any.
            configuration.TelemetryProcessorChainBuilder.Use((next) =>
            {
                quickPulseProcessor = new QuickPulseTelemetryProcessor(next);
                return quickPulseProcessor;
            });
            configuration.TelemetryProcessorChainBuilder.Use((next) =>
            {
                return new AutocollectedMetricsExtractor(next);
            });
            configuration.TelemetryProcessorChainBuilder.Use((next) =>
            {
                var filteringProcessor = new AdaptiveSamplingTelemetryProcessor(next);
                // Sampling adapts its rate to aim for about 5 items per second.
                filteringProcessor.MaxTelemetryItemsPerSecond = 5;
                return filteringProcessor;
            });
            configuration.TelemetryProcessorChainBuilder.Use((next) =>
            {
                // Runs after sampling, so it only sees items that sampling kept.
                return new DefaultSqlFilter(next);
            });
            configuration.TelemetryProcessorChainBuilder.Use((next) =>
            {
                return new ExceptionProcessor(next);
            });
            configuration.TelemetryProcessorChainBuilder.Build();

            var quickPulse = new QuickPulseTelemetryModule();
            // Key that authenticates the Live Metrics channel, set before Initialize.
            quickPulse.AuthenticationApiKey = ApplicationInsightsConfiguration.AuthenticatedChannelKey;
            quickPulse.Initialize(configuration);
            quickPulse.RegisterTelemetryProcessor(quickPulseProcessor);
        }
    }

    public class DefaultSqlFilter : ITelemetryProcessor
    {
        /// <summary>
        /// Each filter owns its own options service and reads the slow-SQL threshold through it.
        /// </summary>
        private readonly GlobalOptionsService _globalOptionsService;

        private ITelemetryProcessor _next { get; set; }

        public DefaultSqlFilter(ITelemetryProcessor next)
        {
            _next = next;

            var globalOptionsRepo = new GlobalOptionsRepository(AutoMapperConfig.ConfigureMapper());
            _globalOptionsService = new GlobalOptionsService(globalOptionsRepo, new DefaultDateTimeProvider());
        }

        public void Process(ITelemetry item)
        {
            var ex = item as ExceptionTelemetry;
            if (ex != null)
            {
                // Returning without calling _next drops the item, so cancellation exceptions are
                // never sent.
                if (ex.Exception is OperationCanceledException || ex.Exception is TaskCanceledException)
                {
                    return;
                }
            }

            var dependencyTelemetry = item as DependencyTelemetry;
            // Only SQL dependencies are filtered here; other dependency types go on unchanged.
            if (dependencyTelemetry != null && dependencyTelemetry.Type == "SQL")
            {
                // SQL calls without command text are dropped before the threshold is read.
                if (string.IsNullOrEmpty(dependencyTelemetry.Data))
                {
                    return;
                }
                // The threshold is read, blocking, for every SQL item: with 500, a 499 ms call is
                // dropped and a 500 ms call is kept.
                int slowSqlThreshold = _globalOptionsService.GetOption_Integer(OptionIDEnum.DefaultSlowSqlThreshold).GetAwaiter().GetResult();
                if (dependencyTelemetry.Duration.TotalMilliseconds < slowSqlThreshold)
                {
                    return;
                }
            }
            
            foreach (var property in ApplicationInsightsMonitor.Monitor.Context.GlobalProperties)
            {
                // Each global property of the client is written to both Properties and
                // GlobalProperties of the item, overwriting same-named keys.
                item.Context.Properties[property.Key] = item.Context.GlobalProperties[property.Key] = property.Value;
            }

            item.Context.User.Id = ApplicationInsightsMonitor.Monitor.Context.User.Id;
            item.Context.User.AuthenticatedUserId = ApplicationInsightsMonitor.Monitor.Context.User.AuthenticatedUserId;
            // Version is set again so that forwarded items carry it.
            item.Context.Component.Version = AppProperties.ApplicationVersion.ToString();
            _next.Process(item);
        }
    }

    public class RoleTelemetryInitializer : ITelemetryInitializer
    {
        public void Initialize(ITelemetry telemetry)
        {
            // Fills in a role name only when none is set, leaving values from earlier initializers
            // in place.
            if (string.IsNullOrEmpty(telemetry.Context.Cloud.RoleName))
            {
                telemetry.Context.Cloud.RoleName = "Backend";
            }
            // Stores the first non-empty role instance seen and never replaces it afterwards.
            if (string.IsNullOrEmpty(ApplicationInsightsConfiguration.RoleInstance) && !string.IsNullOrEmpty(telemetry.Context.Cloud.RoleInstance))
            {
                ApplicationInsightsConfiguration.RoleInstance = telemetry.Context.Cloud.RoleInstance;
            }
        }
    }
    
    /// <summary>
    /// JSON shape of the Countly user details used by SetGlobalProperties; Custom entries become
    /// global properties.
    /// </summary>
    public class CountlyUserDetails
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("organization")]
        public string Organization { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("custom")]
        public Dictionary<string, string> Custom { get; set; }
    }
}

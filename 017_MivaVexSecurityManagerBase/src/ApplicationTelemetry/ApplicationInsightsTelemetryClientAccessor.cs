/*
 * Lazily builds one Application Insights TelemetryClient from the configured instrumentation key,
 * adds an initializer and an exception processor to its pipeline, and reuses that client on later
 * calls through the shared Instance.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace MivaVex.SecurityManager.Base.ApplicationTelemetry
{
    /// <summary>
    /// A telemetry client accessor based on ApplicationInsights.
    /// </summary>
    public class ApplicationInsightsTelemetryClientAccessor : IApplicationInsightsTelemetryClientAccessor
    {
        public static IApplicationInsightsTelemetryClientAccessor Instance { get; } = new ApplicationInsightsTelemetryClientAccessor();

        private TelemetryClient _telemetryClient;

        public TelemetryClient GetCustomerSubscriptionTelemetryClient()
        {
            if (_telemetryClient != null)
            {
                return _telemetryClient;
            }

            var instrumentationKey = AppConstants.ApplicationInsightsInstrumentationKey;
            // When no key is configured, null is returned and nothing is cached, so a later call
            // checks the key again.
            if (string.IsNullOrEmpty(instrumentationKey))
            {
                return null;
            }

            TelemetryConfiguration telemetryConfig = new TelemetryConfiguration(instrumentationKey);

            telemetryConfig.TelemetryInitializers.Add(new PointExtraPropertiesTelemetryInitializer());
            // Build() finalizes the processor chain, so telemetry from this client passes through
            // ExceptionProcessor before it is sent.
            telemetryConfig.TelemetryProcessorChainBuilder.Use((next) => new ExceptionProcessor(next)).Build();

            _telemetryClient = new TelemetryClient(telemetryConfig);
            return _telemetryClient;
        }
    }
}

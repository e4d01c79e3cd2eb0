/*
 * Sends custom application events to Application Insights through the customer subscription
 * telemetry client, which it fetches once from the accessor. If that client is null, tracking and
 * flushing do nothing. The first character of each property and metric key is lowered before the
 * event is sent.
 */
using System;
using MivaVex.SecurityManager.Base.Logging.ApplicationTelemetry;

namespace MivaVex.SecurityManager.Base.ApplicationTelemetry
{
    public class ApplicationTelemetryService : IApplicationTelemetryService
    {
        private readonly Microsoft.ApplicationInsights.TelemetryClient _telemetryClient;

        public ApplicationTelemetryService(IApplicationInsightsTelemetryClientAccessor applicationInsightsTelemetryClientAccessor)
        {
            _telemetryClient = applicationInsightsTelemetryClientAccessor.GetCustomerSubscriptionTelemetryClient();
        }

        public void TrackEvent(ApplicationTelemetryEvent @event)
        {
            _telemetryClient?.TrackEvent(
                @event.EventName, 
                @event.Properties?.ToDictionary(x => x.Key.FirstCharToLower(), x => x.Value, true),
                @event.Metrics?.ToDictionary(x => x.Key.FirstCharToLower(), x => x.Value, true));

        }

        /// <summary>
        /// Pushes buffered telemetry out at once; call it before the process ends so queued events
        /// are not lost.
        /// </summary>
        public void Flush()
        {
            _telemetryClient?.Flush();
        }
    }
}

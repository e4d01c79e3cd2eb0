// Stand-in for Microsoft.ApplicationInsights.Web's RequestTrackingTelemetryModule (the README names
// it). The library tracks requests through its ASP.NET HTTP module, which is not registered here;
// this module keeps the configuration it is initialized with and tracks no requests by itself.
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.Web
{
    public class RequestTrackingTelemetryModule : ITelemetryModule
    {
        public TelemetryConfiguration Configuration { get; private set; }

        public void Initialize(TelemetryConfiguration configuration)
        {
            Configuration = configuration;
        }
    }
}

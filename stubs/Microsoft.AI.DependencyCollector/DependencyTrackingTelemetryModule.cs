// Stand-in for Microsoft.ApplicationInsights.DependencyCollector's DependencyTrackingTelemetryModule
// (the README names it). The library hooks the runtime's HTTP and SQL instrumentation, which comes
// with its Agent.Intercept dependency that no registry here serves: this module keeps its settings
// and the configuration it is initialized with, and collects no dependency calls by itself.
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.DependencyCollector
{
    public class DependencyTrackingTelemetryModule : ITelemetryModule
    {
        public bool EnableSqlCommandTextInstrumentation { get; set; }

        public TelemetryConfiguration Configuration { get; private set; }

        public void Initialize(TelemetryConfiguration configuration)
        {
            Configuration = configuration;
        }
    }
}

// Stand-in for Microsoft.ApplicationInsights.DependencyCollector's
// HttpDependenciesParsingTelemetryInitializer (the README names it): HTTP dependencies on Azure
// Storage hosts get the storage kind as their type.
using System;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.DependencyCollector
{
    public class HttpDependenciesParsingTelemetryInitializer : ITelemetryInitializer
    {
        public void Initialize(ITelemetry telemetry)
        {
            var dependency = telemetry as DependencyTelemetry;
            // Only Type is set here. The library also renames the dependency after the storage
            // operation.
            if (dependency == null || dependency.Type != "Http" || string.IsNullOrEmpty(dependency.Target))
            {
                return;
            }
            var host = dependency.Target.ToLowerInvariant();
            if (host.EndsWith(".blob.core.windows.net", StringComparison.Ordinal))
            {
                dependency.Type = "Azure blob";
            }
            else if (host.EndsWith(".table.core.windows.net", StringComparison.Ordinal))
            {
                dependency.Type = "Azure table";
            }
            else if (host.EndsWith(".queue.core.windows.net", StringComparison.Ordinal))
            {
                dependency.Type = "Azure queue";
            }
        }
    }
}

// Stand-in for Microsoft.ApplicationInsights.WindowsServer's AzureRoleEnvironmentTelemetryInitializer
// (the README names it): items without a role instance get this machine's name.
using System;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.WindowsServer
{
    public class AzureRoleEnvironmentTelemetryInitializer : ITelemetryInitializer
    {
        public void Initialize(ITelemetry telemetry)
        {
            if (string.IsNullOrEmpty(telemetry.Context.Cloud.RoleInstance))
            {
                telemetry.Context.Cloud.RoleInstance = Environment.MachineName;
            }
        }
    }
}

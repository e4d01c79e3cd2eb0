// Stand-in for Microsoft.ApplicationInsights.Web's AzureAppServiceRoleNameFromHostNameHeaderInitializer (the README names it): the role name is the App Service host
// name (header WAS-DEFAULT-HOSTNAME, else WEBSITE_HOSTNAME) without ".azurewebsites.net".
using System.Web;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.Web
{
    public class AzureAppServiceRoleNameFromHostNameHeaderInitializer : WebTelemetryInitializerBase
    {
        protected override void OnInitializeTelemetry(HttpRequest request, ITelemetry telemetry)
        {
            if (!string.IsNullOrEmpty(telemetry.Context.Cloud.RoleName))
            {
                return;
            }
            var host = request.Headers["WAS-DEFAULT-HOSTNAME"] ?? System.Environment.GetEnvironmentVariable("WEBSITE_HOSTNAME");
            if (string.IsNullOrEmpty(host))
            {
                return;
            }
            const string suffix = ".azurewebsites.net";
            telemetry.Context.Cloud.RoleName = host.EndsWith(suffix, System.StringComparison.OrdinalIgnoreCase) ? host.Substring(0, host.Length - suffix.Length) : host;
        }
    }
}

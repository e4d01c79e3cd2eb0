// Stand-in for Microsoft.ApplicationInsights.Web's ClientIpHeaderTelemetryInitializer (the README names it): the client address is the first of X-Forwarded-For, else
// the connection's.
using System.Web;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.Web
{
    public class ClientIpHeaderTelemetryInitializer : WebTelemetryInitializerBase
    {
        protected override void OnInitializeTelemetry(HttpRequest request, ITelemetry telemetry)
        {
            if (!string.IsNullOrEmpty(telemetry.Context.Location.Ip))
            {
                return;
            }
            var forwarded = request.Headers["X-Forwarded-For"];
            telemetry.Context.Location.Ip = string.IsNullOrEmpty(forwarded) ? request.UserHostAddress : forwarded.Split(',')[0].Trim();
        }
    }
}

// Stand-in for Microsoft.ApplicationInsights.Web's SessionTelemetryInitializer (the README names it): the session id is the first part of the
// ai_session cookie that the browser SDK keeps.
using System.Web;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.Web
{
    public class SessionTelemetryInitializer : WebTelemetryInitializerBase
    {
        protected override void OnInitializeTelemetry(HttpRequest request, ITelemetry telemetry)
        {
            if (string.IsNullOrEmpty(telemetry.Context.Session.Id))
            {
                telemetry.Context.Session.Id = CookiePart(request, "ai_session", 0);
            }
        }
    }
}

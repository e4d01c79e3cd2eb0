// Stand-in for Microsoft.ApplicationInsights.Web's UserTelemetryInitializer (the README names it): the user id is the first part of the
// ai_user cookie that the browser SDK keeps.
using System.Web;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.Web
{
    public class UserTelemetryInitializer : WebTelemetryInitializerBase
    {
        protected override void OnInitializeTelemetry(HttpRequest request, ITelemetry telemetry)
        {
            if (string.IsNullOrEmpty(telemetry.Context.User.Id))
            {
                telemetry.Context.User.Id = CookiePart(request, "ai_user", 0);
            }
        }
    }
}

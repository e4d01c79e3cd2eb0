// Stand-in for Microsoft.ApplicationInsights.Web's AuthenticatedUserIdTelemetryInitializer (the README names it): the authenticated user id is the
// first part of the ai_authUser cookie that the browser SDK keeps.
using System.Web;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.Web
{
    public class AuthenticatedUserIdTelemetryInitializer : WebTelemetryInitializerBase
    {
        protected override void OnInitializeTelemetry(HttpRequest request, ITelemetry telemetry)
        {
            if (string.IsNullOrEmpty(telemetry.Context.User.AuthenticatedUserId))
            {
                telemetry.Context.User.AuthenticatedUserId = CookiePart(request, "ai_authUser", 0);
            }
        }
    }
}

// Stand-in for Microsoft.ApplicationInsights.Web's AccountIdTelemetryInitializer (the README names it): the account id is the second part of the
// ai_authUser cookie that the browser SDK keeps.
using System.Web;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.Web
{
    public class AccountIdTelemetryInitializer : WebTelemetryInitializerBase
    {
        protected override void OnInitializeTelemetry(HttpRequest request, ITelemetry telemetry)
        {
            if (string.IsNullOrEmpty(telemetry.Context.User.AccountId))
            {
                telemetry.Context.User.AccountId = CookiePart(request, "ai_authUser", 1);
            }
        }
    }
}

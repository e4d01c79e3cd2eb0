// Stand-in for Microsoft.ApplicationInsights.Web's WebTestTelemetryInitializer (the README names it): requests of an availability test (header SyntheticTest-RunId) are
// marked synthetic, with the test's run and location as session and user.
using System.Web;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.Web
{
    public class WebTestTelemetryInitializer : WebTelemetryInitializerBase
    {
        protected override void OnInitializeTelemetry(HttpRequest request, ITelemetry telemetry)
        {
            var runId = request.Headers["SyntheticTest-RunId"];
            if (string.IsNullOrEmpty(runId) || !string.IsNullOrEmpty(telemetry.Context.Operation.SyntheticSource))
            {
                return;
            }
            telemetry.Context.Operation.SyntheticSource = "Application Insights Availability Monitoring";
            telemetry.Context.Session.Id = runId;
            telemetry.Context.User.Id = request.Headers["SyntheticTest-Location"] + "_" + runId;
        }
    }
}

// Stand-in for Microsoft.ApplicationInsights.Web's SyntheticUserAgentTelemetryInitializer (the README names it): requests whose user agent names one of the filters
// are marked as coming from a bot.
using System.Web;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.Web
{
    public class SyntheticUserAgentTelemetryInitializer : WebTelemetryInitializerBase
    {
        public string Filters { get; set; } = "search|spider|crawl|Bot|Monitor|AlwaysOn";

        protected override void OnInitializeTelemetry(HttpRequest request, ITelemetry telemetry)
        {
            var userAgent = request.UserAgent;
            if (string.IsNullOrEmpty(userAgent) || !string.IsNullOrEmpty(telemetry.Context.Operation.SyntheticSource))
            {
                return;
            }
            foreach (var filter in Filters.Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                if (userAgent.IndexOf(filter, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    telemetry.Context.Operation.SyntheticSource = "Bot";
                    return;
                }
            }
        }
    }
}

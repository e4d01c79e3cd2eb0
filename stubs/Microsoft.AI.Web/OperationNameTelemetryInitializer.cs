// Stand-in for Microsoft.ApplicationInsights.Web's OperationNameTelemetryInitializer (the README names it): the operation name is the request's method and path.
using System.Web;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.Web
{
    public class OperationNameTelemetryInitializer : WebTelemetryInitializerBase
    {
        protected override void OnInitializeTelemetry(HttpRequest request, ITelemetry telemetry)
        {
            if (string.IsNullOrEmpty(telemetry.Context.Operation.Name))
            {
                telemetry.Context.Operation.Name = request.HttpMethod + " " + request.Path;
            }
        }
    }
}

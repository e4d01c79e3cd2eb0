// Part of the stand-in for Microsoft.ApplicationInsights.Web (the README names it): the
// initializers below work on the current ASP.NET request; outside one they do nothing.
using System.Web;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.Web
{
    public abstract class WebTelemetryInitializerBase : ITelemetryInitializer
    {
        public void Initialize(ITelemetry telemetry)
        {
            var context = HttpContext.Current;
            if (context == null)
            {
                return;
            }
            HttpRequest request;
            try
            {
                request = context.Request;
            }
            catch (HttpException)
            {
                return;
            }
            OnInitializeTelemetry(request, telemetry);
        }

        protected abstract void OnInitializeTelemetry(HttpRequest request, ITelemetry telemetry);

        /// <summary>The index-th part of the cookie's value split at '|', or null.</summary>
        protected static string CookiePart(HttpRequest request, string name, int index)
        {
            var value = request.Cookies[name]?.Value;
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            var parts = value.Split('|');
            return parts.Length > index && parts[index].Length > 0 ? parts[index] : null;
        }
    }
}

// Stand-in for Microsoft.ApplicationInsights.WindowsServer's
// BuildInfoConfigComponentVersionTelemetryInitializer (the README names it): items without a
// component version get the BuildLabel of the application's BuildInfo.config, where there is one.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.WindowsServer
{
    public class BuildInfoConfigComponentVersionTelemetryInitializer : ITelemetryInitializer
    {
        private string _version;
        private bool _read;

        public void Initialize(ITelemetry telemetry)
        {
            if (!_read)
            {
                _version = readBuildLabel();
                _read = true;
            }
            if (_version != null && string.IsNullOrEmpty(telemetry.Context.Component.Version))
            {
                telemetry.Context.Component.Version = _version;
            }
        }

        private static string readBuildLabel()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BuildInfo.config");
            if (!File.Exists(path))
            {
                return null;
            }
            // Malformed XML throws here on every item; the library logs it instead.
            return XDocument.Load(path).Descendants().FirstOrDefault(e => e.Name.LocalName == "BuildLabel")?.Value;
        }
    }
}

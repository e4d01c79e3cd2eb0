// Part of the stand-in for Microsoft.ApplicationInsights.WindowsServer (the README names it): sets
// the given global properties on each item.
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.WindowsServer
{
    internal class GlobalPropertiesInitializer : ITelemetryInitializer
    {
        private readonly (string Key, string Value)[] _properties;

        public GlobalPropertiesInitializer(params (string Key, string Value)[] properties)
        {
            _properties = properties;
        }

        public void Initialize(ITelemetry telemetry)
        {
            foreach (var property in _properties)
            {
                if (property.Value != null)
                {
                    telemetry.Context.GlobalProperties[property.Key] = property.Value;
                }
            }
        }
    }
}

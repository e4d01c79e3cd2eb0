// Stand-in for Microsoft.ApplicationInsights.WindowsServer's UnhandledExceptionTelemetryModule (the
// README names it): an exception that no code handles is tracked as critical and sent before the
// process ends.
using System;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.WindowsServer
{
    public class UnhandledExceptionTelemetryModule : ITelemetryModule
    {
        private TelemetryClient _client;

        public void Initialize(TelemetryConfiguration configuration)
        {
            _client = new TelemetryClient(configuration);
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
            {
                if (args.ExceptionObject is Exception exception)
                {
                    _client.TrackException(new ExceptionTelemetry(exception) { SeverityLevel = SeverityLevel.Critical });
                    _client.Flush();
                }
            };
        }
    }
}

// Stand-in for Microsoft.ApplicationInsights.WindowsServer's UnobservedExceptionTelemetryModule (the
// README names it): an exception of a task that nobody observed is tracked.
using System.Threading.Tasks;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.WindowsServer
{
    public class UnobservedExceptionTelemetryModule : ITelemetryModule
    {
        private TelemetryClient _client;

        public void Initialize(TelemetryConfiguration configuration)
        {
            _client = new TelemetryClient(configuration);
            TaskScheduler.UnobservedTaskException += (sender, args) =>
                _client.TrackException(new ExceptionTelemetry(args.Exception) { SeverityLevel = SeverityLevel.Critical });
        }
    }
}

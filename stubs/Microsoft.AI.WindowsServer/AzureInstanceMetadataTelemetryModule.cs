// Stand-in for Microsoft.ApplicationInsights.WindowsServer's AzureInstanceMetadataTelemetryModule
// (the README names it). The library asks the Azure instance metadata service of the virtual
// machine it runs on; these machines are not Azure virtual machines, so it keeps only the
// configuration it is initialized with and adds nothing.
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.WindowsServer
{
    public class AzureInstanceMetadataTelemetryModule : ITelemetryModule
    {
        public TelemetryConfiguration Configuration { get; private set; }

        public void Initialize(TelemetryConfiguration configuration)
        {
            Configuration = configuration;
        }
    }
}

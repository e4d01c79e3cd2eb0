// Stand-in for Microsoft.ApplicationInsights.WindowsServer's AppServicesHeartbeatTelemetryModule
// (the README names it): on Azure App Service (WEBSITE_SITE_NAME set) the site's name, stamp and
// host name become global properties of the configuration's items; elsewhere it does nothing.
using System;
using Microsoft.ApplicationInsights.Extensibility;

namespace Microsoft.ApplicationInsights.WindowsServer
{
    public class AppServicesHeartbeatTelemetryModule : ITelemetryModule
    {
        public void Initialize(TelemetryConfiguration configuration)
        {
            var siteName = Environment.GetEnvironmentVariable("WEBSITE_SITE_NAME");
            if (string.IsNullOrEmpty(siteName))
            {
                return;
            }
            configuration.TelemetryInitializers.Add(new GlobalPropertiesInitializer(
                ("appSrv_SiteName", siteName),
                ("appSrv_wsStamp", Environment.GetEnvironmentVariable("WEBSITE_HOME_STAMPNAME")),
                ("appSrv_wsHost", Environment.GetEnvironmentVariable("WEBSITE_HOSTNAME"))));
        }
    }
}

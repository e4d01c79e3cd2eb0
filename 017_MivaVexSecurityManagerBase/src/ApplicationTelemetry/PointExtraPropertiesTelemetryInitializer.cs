/*
 * Stamps every telemetry item with a cloud role name chosen by AppConstants.IsBeAppService, either
 * "BeAppService" or "FeAppService", and with this assembly's version, so telemetry from the two
 * app services can be told apart.
 */
using System.Reflection;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace MivaVex.SecurityManager.Base.ApplicationTelemetry 
{
    public class PointExtraPropertiesTelemetryInitializer : ITelemetryInitializer
    {
        private readonly string _applicationVersion;

        public PointExtraPropertiesTelemetryInitializer()
        {
            // The version is read once at construction. GetExecutingAssembly returns the assembly
            // holding this class, not the host's entry assembly.
            _applicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        public void Initialize(ITelemetry telemetry)
        {
            var cloudRoleName = AppConstants.IsBeAppService ? "BeAppService" : "FeAppService";

            telemetry.Context.Cloud.RoleName = cloudRoleName;
            telemetry.Context.Component.Version = _applicationVersion;
        }
    }
}

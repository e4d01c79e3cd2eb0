/*
 * Supplies an Application Insights TelemetryClient on request through one getter method.
 */
using Microsoft.ApplicationInsights;

namespace MivaVex.SecurityManager.Base.ApplicationTelemetry
{
    public interface IApplicationInsightsTelemetryClientAccessor
    {
        TelemetryClient GetCustomerSubscriptionTelemetryClient();
    }
}

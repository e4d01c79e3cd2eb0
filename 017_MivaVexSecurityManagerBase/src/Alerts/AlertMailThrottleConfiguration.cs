/*
 * Alert mail throttle settings, converted to and from JSON by the base class, holding a maximum
 * event count for a time span.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Alerts
{
    [TypeScript]
    public class AlertMailThrottleConfiguration : BaseAlertConfiguration<AlertMailThrottleConfiguration>
    {
        public int MaxNumberOfEventsInTimeSpan { get; set; }
    }
}

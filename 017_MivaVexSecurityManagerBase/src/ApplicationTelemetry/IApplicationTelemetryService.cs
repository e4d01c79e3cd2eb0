/*
 * Takes application telemetry events through TrackEvent and exposes Flush as a separate call.
 */
namespace MivaVex.SecurityManager.Base.ApplicationTelemetry
{
     public interface IApplicationTelemetryService
    {
        void TrackEvent(ApplicationTelemetryEvent @event);
        void Flush();
    }
}

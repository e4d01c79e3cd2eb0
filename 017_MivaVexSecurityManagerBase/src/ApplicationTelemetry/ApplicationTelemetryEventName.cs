namespace MivaVex.SecurityManager.Base.ApplicationTelemetry
{
    /// <summary>
    /// Names of telemetry events; an event is created with the member's name as its text.
    /// </summary>
    public enum ApplicationTelemetryEventName
    {
        EmailJobPendingEmailSent = 0
    }
}

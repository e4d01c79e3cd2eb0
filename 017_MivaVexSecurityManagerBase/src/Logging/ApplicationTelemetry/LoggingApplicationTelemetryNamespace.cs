namespace MivaVex.SecurityManager.Base.Logging.ApplicationTelemetry
{
    /// <summary>
    /// Holds the MivaVex.SecurityManager.Base.Logging.ApplicationTelemetry namespace, which callers name in a using line
    /// but take nothing from.
    /// </summary>
    internal static class LoggingApplicationTelemetryNamespace
    {
    }
}

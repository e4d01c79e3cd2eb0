namespace MivaVex.Common.WindowsEventLog
{
    /// <summary>
    /// Whether an event log entry is also sent to the System.Diagnostics trace listeners: Off keeps
    /// it in the event log only.
    /// </summary>
    public enum TracingLevelEnum
    {
        Off = 0,
        On = 1
    }
}

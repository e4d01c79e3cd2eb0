using MivaVex.Common.WindowsEventLog;

namespace MivaVex.SPDocKit.Business.EventLog
{
    /// <summary>
    /// Writes the application's event log entries, under the application's abbreviated name where
    /// no other source is set.
    /// </summary>
    public class EventLogManager : EventLogManagerBase
    {
        public EventLogManager()
        {
            if (string.IsNullOrEmpty(Source))
            {
                Source = AppProperties.ApplicationNameAbbreviated;
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Text;

namespace MivaVex.Common.WindowsEventLog
{
    /// <summary>
    /// Writes entries to the Windows Application event log under Source. Writing to the log never
    /// throws to the caller: where the event log cannot be reached, the entry goes to standard error.
    /// </summary>
    public abstract class EventLogManagerBase : IDisposable
    {
        private const string LogName = "Application";

        private static IApplicationInfoInitializer _applicationInfoInitializer;

        /// <summary>
        /// The event source the entries are written under.
        /// </summary>
        public static string Source { get; set; }

        /// <summary>
        /// Names the program the entry comes from; it heads every entry.
        /// </summary>
        public static string EventThrownFrom { get; set; }

        public static void RegisterApplicationInfoInitializer(IApplicationInfoInitializer initializer)
        {
            _applicationInfoInitializer = initializer;
        }

        public void WriteException(Exception exception)
        {
            WriteException(exception, TracingLevelEnum.On);
        }

        public void WriteException(Exception exception, TracingLevelEnum tracingLevel)
        {
            WriteException(exception, false, null, tracingLevel);
        }

        /// <summary>
        /// Writes the exception as an error entry; with addMessage the message heads the entry.
        /// </summary>
        public void WriteException(Exception exception, bool addMessage, string message, TracingLevelEnum tracingLevel)
        {
            var text = new StringBuilder();
            if (addMessage && !string.IsNullOrEmpty(message))
            {
                text.AppendLine(message);
            }
            text.AppendLine(exception.ToString());
            if (_applicationInfoInitializer != null)
            {
                text.AppendLine();
                text.Append(_applicationInfoInitializer.GetApplicationInfo());
            }
            WriteEntry(text.ToString(), EventLogEntryType.Error, tracingLevel);
        }

        public void WriteError(string message)
        {
            WriteEntry(message, EventLogEntryType.Error);
        }

        public void WriteEntry(string message, EventLogEntryType type)
        {
            WriteEntry(message, type, TracingLevelEnum.On);
        }

        public void WriteEntry(string message, EventLogEntryType type, TracingLevelEnum tracingLevel)
        {
            string entry = string.IsNullOrEmpty(EventThrownFrom) ? message : EventThrownFrom + ": " + message;
            string source = string.IsNullOrEmpty(Source) ? AppDomain.CurrentDomain.FriendlyName : Source;

            if (tracingLevel != TracingLevelEnum.Off)
            {
                Trace.WriteLine(entry, type.ToString());
            }

            try
            {
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, LogName);
                }
                EventLog.WriteEntry(source, entry, type);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("{0} ({1}; the event log could not be written: {2})", entry, type, ex.Message);
            }
        }

        public void Dispose()
        {
        }
    }
}

using System;

namespace MivaVex.Common.WindowsEventLog
{
    /// <summary>
    /// Holds the event log's source and the name its entries are written from as they stand when the
    /// scope is created, and puts them back when it is disposed, so that work run inside the scope
    /// that names its own leaves the caller's unchanged.
    /// </summary>
    public sealed class LoggingInfoScope : IDisposable
    {
        private readonly string _source;
        private readonly string _eventThrownFrom;

        private LoggingInfoScope()
        {
            _source = EventLogManagerBase.Source;
            _eventThrownFrom = EventLogManagerBase.EventThrownFrom;
        }

        public static LoggingInfoScope Create()
        {
            return new LoggingInfoScope();
        }

        public void Dispose()
        {
            EventLogManagerBase.Source = _source;
            EventLogManagerBase.EventThrownFrom = _eventThrownFrom;
        }
    }
}

using System;

namespace MivaVex.SecurityManager.LogsStorage
{
    /// <summary>
    /// Size of the index: entries held, megabytes on disk and the time of its earliest entry (UTC).
    /// </summary>
    public class IndexStats
    {
        public IndexStats(int eventsNumber, long indexSizeMB, DateTime minEntryDateTime)
        {
            EventsNumber = eventsNumber;
            IndexSizeMB = indexSizeMB;
            MinEntryDateTime = minEntryDateTime;
        }

        public int EventsNumber { get; }
        public long IndexSizeMB { get; }
        public DateTime MinEntryDateTime { get; }
    }
}

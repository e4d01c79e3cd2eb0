using System;
using Lucene.Net.Index;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    /// <summary>
    /// One day of the index, [StartTime, EndTime) in UTC, with its writer while it is open for
    /// writing.
    /// </summary>
    internal class IndexPartition
    {
        public IndexPartition(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }

        public IndexWriter ActiveWriter { get; set; }
    }
}

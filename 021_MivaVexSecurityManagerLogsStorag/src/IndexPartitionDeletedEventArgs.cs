using System;

namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    /// <summary>
    /// The time span of a partition whose directory was deleted.
    /// </summary>
    internal class IndexPartitionDeletedEventArgs : EventArgs
    {
        public IndexPartitionDeletedEventArgs(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }
    }
}

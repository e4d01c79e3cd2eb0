namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    /// <summary>
    /// Tuning of the partition writers. The defaults are Lucene's: a 16 MB buffer flushed by size
    /// only (-1 documents), merges of 10 segments up to 2048 MB, and one merge thread.
    /// </summary>
    internal class IndexingProcessSettings
    {
        public double RAMBufferMB { get; set; } = 16;

        public int MergeFactor { get; set; } = 10;

        public int MaxDocumentsInBuffer { get; set; } = -1;

        public double MergeMaxSegmentMB { get; set; } = 2048;

        public int MergeThreadsNo { get; set; }
    }
}

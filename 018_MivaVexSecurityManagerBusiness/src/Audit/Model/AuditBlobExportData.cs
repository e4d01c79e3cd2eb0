/*
 * Carries counts, sizes and timings for one export of audit blobs; only the fetch time is
 * computed.
 */
namespace MivaVex.SecurityManager.Business.Audit.Model
{
    public class AuditBlobExportData
    {
        public int BlobCount { get; set; }
        public long ByteSize { get; set; }
        public int TotalEvents { get; set; }
        public int StoredEvents { get; set; }
        public int IgnoredEvents { get; set; }
        public double IndexingDurationInSeconds { get; set; }
        public double JSONParseDurationInSeconds { get; set; }
        public double BlobProcessingDurationInSeconds { get; set; }
        /// <summary>
        /// Processing time not spent parsing or indexing: 10 s processing, 3 s parsing and 2 s
        /// indexing give 5 s.
        /// </summary>
        public double FetchDurationInSeconds { get => BlobProcessingDurationInSeconds - JSONParseDurationInSeconds - IndexingDurationInSeconds; }
    }
}

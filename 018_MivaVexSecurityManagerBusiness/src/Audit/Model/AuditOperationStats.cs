namespace MivaVex.SecurityManager.Business.Audit.Model
{
    /// <summary>
    /// How often one audit operation occurred in a batch of audit blobs.
    /// </summary>
    public class AuditOperationStats
    {
        public string Operation { get; set; }

        public long RecordType { get; set; }

        public int Count { get; set; }

        public bool IsDocumented { get; set; }

        public bool IsIgnored { get; set; }
    }
}

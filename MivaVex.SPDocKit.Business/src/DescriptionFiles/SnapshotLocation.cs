namespace MivaVex.SPDocKit.Business.DescriptionFiles
{
    /// <summary>
    /// Where a snapshot's description file is kept.
    /// </summary>
    public class SnapshotLocation
    {
        public string Path { get; set; }
    }
}

namespace MivaVex.SPDocKit.Business
{
    /// <summary>
    /// Makes the documents that show the differences between two snapshots.
    /// </summary>
    public interface IDifferenceDocumentGenerator
    {
    }
}

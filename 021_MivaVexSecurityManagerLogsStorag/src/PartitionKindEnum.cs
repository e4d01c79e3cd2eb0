/*
 * Tells whether a partition is active or marked for deletion.
 */
namespace MivaVex.SecurityManager.LogsStorage.Lucene303Impl
{
    enum PartitionKindEnum
    {
        Active,
        MarkedForDeletion
    }
}

namespace MivaVex.SecurityManager.WorkerUtils.Database.Enum
{
    /// <summary>
    /// Sync state of an item; values count up from 0 in declaration order, so reordering them
    /// changes stored values.
    /// </summary>
    public enum SyncStatusEnum
    {
        PendingFirstCrawl = 0,
        QueuedForRefresh,
        QueuedForPriorityRefresh,
        Idle,
        InProgress
    }
}

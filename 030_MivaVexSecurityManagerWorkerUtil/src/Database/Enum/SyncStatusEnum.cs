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
        InProgress,
        // States the workers and the task master store that the ones above do not cover.
        SyncInFail,
        Disabled,
        Cancelled,
        Unknown = -1,

        // Names the task master and the workers use for the states above: each stands for the
        // same value. Not queued yet means never crawled; a scheduled refresh is queued for
        // refresh, a manual one for priority refresh; a started crawl is in progress; a finished
        // one leaves the item idle until its next refresh.
        NotQueued = PendingFirstCrawl,
        Pending = PendingFirstCrawl,
        Scheduled = QueuedForRefresh,
        Queued = QueuedForPriorityRefresh,
        Running = InProgress,
        CrawlStarted = InProgress,
        Finished = Idle,
        Completed = Idle,
        CrawlEnded = Idle,
        Success = Idle,
        Task_Execution_Failed = SyncInFail
    }
}

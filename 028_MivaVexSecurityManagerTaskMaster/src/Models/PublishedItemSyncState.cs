/*
 * Holds a sync status paired with the time that sync started, with no behaviour of its own.
 */
namespace MivaVex.SecurityManager.TaskMaster.Models
{
    using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
    using System;

    public class PublishedItemSyncState
    {
        public SyncStatusEnum SyncStatus { set; get; }

        public DateTime StartDate { set; get; }
    }
}

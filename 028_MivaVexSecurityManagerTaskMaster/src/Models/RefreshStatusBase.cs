/*
 * Base for per-object refresh records keyed by an Id of type T. Equality compares Id, SyncStatus
 * and LastRefresh but ignores IsManualTriggered. Ordering ranks records by sync status first, then
 * by last refresh time.
 */
namespace MivaVex.SecurityManager.TaskMaster.Models
{
    using MivaVex.SecurityManager.WorkerUtils.Database.Enum;
    using System;
    using System.Collections.Generic;

    public abstract class RefreshStatusBase<T> : IEquatable<RefreshStatusBase<T>>, IComparable<RefreshStatusBase<T>> where T : struct, IEquatable<T>
    {
        /// <summary>
        /// The rank is the list index plus one: SyncInFail is 1, Disabled is 2 and Pending is 3.
        /// Any status not listed gets 0.
        /// </summary>
        private static readonly List<SyncStatusEnum> _syncStatusPriorityList = new List<SyncStatusEnum>
        {
            SyncStatusEnum.SyncInFail,  // less priority
            SyncStatusEnum.Disabled,    // less priority
            SyncStatusEnum.Pending      // more priority
        };

        public T Id { get; set; }

        public SyncStatusEnum SyncStatus { get; set; }

        public DateTime? LastRefresh { get; set; }

        public bool IsManualTriggered { get; set; }

        public bool Equals(RefreshStatusBase<T> other)
        {
            if (other == null) return false;

            return Id.Equals(other.Id) && SyncStatus == other.SyncStatus && LastRefresh == other.LastRefresh;
        }

        public int CompareTo(RefreshStatusBase<T> other)
        {
            if (other == null) return 1;

            var thisSyncStatus = _syncStatusPriorityList.IndexOf(SyncStatus) + 1;
            var otherSyncStatus = _syncStatusPriorityList.IndexOf(other.SyncStatus) + 1;

            if (thisSyncStatus == otherSyncStatus)
            {
                // When ranks are equal, the earlier LastRefresh sorts first. A null LastRefresh
                // counts as DateTime.MinValue, so never-refreshed records lead.
                return (LastRefresh ?? DateTime.MinValue).CompareTo(other.LastRefresh ?? DateTime.MinValue);
            }

            // The higher rank sorts first. For example, this Pending (3) against other SyncInFail
            // (1) gives Sign(1 - 3) = -1. Unlisted statuses (0) sort last.
            return Math.Sign(otherSyncStatus - thisSyncStatus);
        }
    }
}

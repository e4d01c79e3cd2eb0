using System;

namespace MivaVex.SecurityManager.SPO.Model.Beta.Reports
{
    /// <summary>
    /// One row of the Yammer groups activity report. This type has no group id, only the display
    /// name and owner. MemberCount defaults to 0. The message counts are nullable, so null stands
    /// apart from a real zero. Office365Connected is a plain bool and is false when unset.
    /// </summary>
    public class YammerGroupsActivityDetail
    {
        /// <summary>
        /// The date that the data in the report was refresh.
        /// </summary>
        public DateTime ReportRefreshDate { get; set; }

        /// <summary>
        /// The display name for the group.
        /// </summary>
        public string GroupDisplayName { get; set; }

        /// <summary>
        /// Whether a group has been soft-deleted.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// The group owner’s userPrincipalName.
        /// </summary>
        public string OwnerPrincipalName { get; set; }

        /// <summary>
        /// The last date on which activity was recorded for all the group's workloads.
        /// Activities which are counted as "group activity" include not only Yammer conversations,
        /// but also conversations which were posted into any of the group's Microsoft 365 connected
        /// workloads (e.g. Teams conversations which were forwarded to Yammer) so that an accurate measure
        /// of group activity can be obtained
        /// </summary>
        public DateTime? LastActivityDate { get; set; }

        /// <summary>
        /// Indicates where group was created. Type is either Private or Public.
        /// </summary>
        public string GroupType { get; set; }

        /// <summary>
        /// Indicates whether the yammer group is Microsoft 365 connected
        /// </summary>
        public bool Office365Connected { get; set; }

        /// <summary>
        /// The number of users that are members of the group.
        /// </summary>
        public int MemberCount { get; set; }

        /// <summary>
        /// The posted messages count.
        /// </summary>
        public int? PostedCount { get; set; }

        /// <summary>
        /// The group message reads count which indicates the total number of conversations users read in the last seven days
        /// </summary>
        public int? ReadCount { get; set; }

        /// <summary>
        /// The liked message count.
        /// </summary>
        public int? LikedCount { get; set; }

        /// <summary>
        /// No unit or range is checked here; an unset value is 0.
        /// </summary>
        public int ReportPeriod { get; set; }
    }
}

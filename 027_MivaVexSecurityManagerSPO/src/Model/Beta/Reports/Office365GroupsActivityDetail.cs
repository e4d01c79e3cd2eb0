using System;

namespace MivaVex.SecurityManager.SPO.Model.Beta.Reports
{
    /// <summary>
    /// One row of the Microsoft 365 groups activity report. MemberCount and ExternalMemberCount are
    /// plain ints and default to 0. The workload counts are nullable, so null marks data that is
    /// absent, while 0 marks measured inactivity. The storage totals are long because a group can
    /// pass int.MaxValue, 2,147,483,647 bytes (about 2 GiB). For example, 3 GiB is 3,221,225,472
    /// bytes, which would overflow an int. An unset GroupID is Guid.Empty.
    /// </summary>
    public class Office365GroupsActivityDetail
    {
        /// <summary>
        /// The Group ID.
        /// </summary>
        public Guid GroupID { get; set; }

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
        /// The last date on which activity was recorded in any of the group's workloads.
        /// Activities which are counted as "group activity" include sending or receiving email to either the group's shared mailbox,
        /// group-mentioning (@) a conversation in  Yammer or Microsoft Teams, viewing or editing files in the group's SharePoint site and
        /// any meeting held or organized by a group in Teams. Browsing or viewing or interacting with Exchange mailbox, host site, or Yammer
        /// group conversations are not counted.
        /// </summary>
        public DateTime? LastActivityDate { get; set; }

        /// <summary>
        /// Indicates where group was created. Type is either Private or Public.
        /// </summary>
        public string GroupType { get; set; }

        /// <summary>
        /// The number of users that are members of the group.
        /// </summary>
        public int MemberCount { get; set; }

        /// <summary>
        /// The number of external users, vendors, partners, and guests that are members of the group.
        /// </summary>
        public int ExternalMemberCount { get; set; }

        /// <summary>
        /// The number of emails received by the group. This includes emails received by external group members.
        /// </summary>
        public int? ExchangeReceivedEmailCount { get; set; }

        /// <summary>
        /// Total number of files which were either viewed or edited between the start and end dates in all group SharePoint sites.
        /// </summary>
        public int? SharePointActiveFileCount { get; set; }

        /// <summary>
        /// The posted messages count.
        /// </summary>
        public int? YammerPostedMessageCount { get; set; }

        /// <summary>
        /// The Yammer read message count
        /// </summary>
        public int? YammerReadMessageCount { get; set; }

        /// <summary>
        /// The liked message count.
        /// </summary>
        public int? YammerLikedMessageCount { get; set; }

        /// <summary>
        /// The total number of items in all the Exchange mailboxes in a given group.
        /// </summary>
        public int? ExchangeMailboxTotalItemCount { get; set; }

        /// <summary>
        /// Total amount of storage used, in bytes, by the Exchange mailboxes in a given group.
        /// </summary>
        public long? ExchangeMailboxStorageUsedInBytes { get; set; }

        /// <summary>
        /// The total number of files in all the SharePoint sites in a given group.
        /// </summary>
        public int? SharePointTotalFileCount { get; set; }

        /// <summary>
        /// The total amount of storage used, in bytes, by the SharePoint sites in a given group.
        /// </summary>
        public long? SharePointSiteStorageUsedInBytes { get; set; }

        /// <summary>
        /// No unit or range is checked here; 0 is what an unset value holds.
        /// </summary>
        public int ReportPeriod {  get; set; }


    }
}

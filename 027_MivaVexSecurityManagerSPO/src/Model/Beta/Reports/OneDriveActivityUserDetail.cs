using System;

namespace MivaVex.SecurityManager.SPO.Model.Beta.Reports
{
    /// <summary>
    /// One row of the OneDrive user activity report. The file counts are plain ints, so a count
    /// that is absent and a real zero both read as 0. IsDeleted and DeletedDate are set separately
    /// and are not kept in step by this class.
    /// </summary>
    public class OneDriveActivityUserDetail
    {
        /// <summary>
        /// User Principal Name
        /// </summary>
        public string UserPrincipalName { get; set; }

        /// <summary>
        /// The date when the data in the report was refreshed.
        /// </summary>
        public DateTime ReportRefreshDate { get; set; }


        /// <summary>
        /// Indicates whether the account is deleted
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Indicates the date the account was deleted
        /// </summary>
        public DateTime? DeletedDate { get; set; }

        /// <summary>
        /// The date of the last user activity. Any interaction with a file in OneDrive is counted as an activity
        /// </summary>
        public DateTime? LastActivityDate { get; set; }

        /// <summary>
        /// Number of files that have been edited in OneDrive between the start and end dates
        /// </summary>
        public int ViewedOrEditedFileCount { get; set; }

        /// <summary>
        /// Number of files that have been synchronized with a computer using OneDrive sync in the start and end dates
        /// </summary>
        public int SyncedFileCount { get; set; }

        /// <summary>
        /// Number of files shared internally with people within the organization in the start and end dates
        /// </summary>
        public int SharedInternallyFileCount { get; set; }

        /// <summary>
        /// Number of files shared externally with people not within the organization in the start and end dates
        /// </summary>
        public int SharedExternallyFileCount { get; set; }

        /// <summary>
        /// No unit or range is checked here; an unset value is 0.
        /// </summary>
        public int ReportPeriod { get; set; }


    }
}

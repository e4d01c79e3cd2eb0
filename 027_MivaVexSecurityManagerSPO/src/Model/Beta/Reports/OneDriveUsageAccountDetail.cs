using System;

namespace MivaVex.SecurityManager.SPO.Model.Beta.Reports
{
    /// <summary>
    /// One row of the OneDrive account usage report. The storage figures are long; 1 TiB is
    /// 1,099,511,627,776 bytes, far above the int limit. Neither figure is checked against the
    /// other. A usage ratio therefore has to guard against StorageAllocatedInBytes being 0.
    /// </summary>
    public class OneDriveUsageAccountDetail
    {
        /// <summary>
        /// The date that the data in the report was refresh.
        /// </summary>
        public DateTime ReportRefreshDate { get; set; }

        /// <summary>
        /// Site url
        /// </summary>
        public string SiteUrl { get; set; }

        /// <summary>
        /// The name of the person specified as the owner of the OneDrive account
        /// </summary>
        public string OwnerDisplayName { get; set; }

        

        /// <summary>
        /// Indicates whether the OneDrive account has been deleted.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// The last date on which the OneDrive was accessed by the owner.
        /// Possible interactions which are counted as access include but are
        /// not limited to viewing an existing file or creating a new file in the
        /// OneDrive. Merely browsing the content of the OneDrive will not necessarily result in an update of this property
        /// </summary>
        public DateTime? LastActivityDate { get; set; }

        /// <summary>
        /// Total number of files which are still stored in the OneDrive.
        /// </summary>
        public int FileCount { get; set; }

        /// <summary>
        /// The number of the files that were saved or viewed by the user. .
        /// </summary>
        public int ActiveFileCount { get; set; }

        /// <summary>
        /// The total amount of storage, in bytes, in use by the user
        /// </summary>
        public long StorageUsedInBytes { get; set; }

        /// <summary>
        /// The total amount of storage, in bytes, allocated to the user.
        /// </summary>
        public long StorageAllocatedInBytes { get; set; }

        /// <summary>
        /// No unit or range is checked here; an unset value is 0.
        /// </summary>
        public int ReportPeriod { get; set; }

    }
}

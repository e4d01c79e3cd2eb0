using System;

namespace MivaVex.SecurityManager.Reports.PermissionsSummaryReports
{
    /// <summary>
    /// Holds the summary counts from which the tiles are built. All values stay 0 when the selected
    /// object's structure is empty.
    /// </summary>
    public class PermissionsSummaryViewModel
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the users that have permissions on the SharePoint object
        /// </summary>
        public int Users { get; set; }

        /// <summary>
        /// Gets or sets the external users assigned to the SharePoint object.
        /// </summary>
        public Nullable<int> ExternalUsers { get; set; }

        /// <summary>
        /// Gets or sets the number of anonymous links to the SharePoint object.
        /// </summary>
        public Int32 AnonymousLinks { get; set; }

        /// <summary>
        /// Gets or sets the number of objects with its own unique permissions.
        /// </summary>
        public int ObjectsWithUniquePermissions { get; set; }

        #endregion Public Properties
    }
}

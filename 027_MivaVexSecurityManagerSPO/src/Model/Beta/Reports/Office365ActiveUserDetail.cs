using System;

namespace MivaVex.SecurityManager.SPO.Model.Beta.Reports
{
    /// <summary>
    /// One row of the active user detail report. The license flags are plain bools, so every row
    /// has a value for each, and an unset flag is false. The last-activity and license-assign dates
    /// are nullable. A null means no date was given, not a real date. Compare against null first:
    /// with a lifted DateTime? comparison, &lt;, &lt;=, &gt; and &gt;= all return false when either
    /// side is null. ReportRefreshDate is not nullable and holds DateTime.MinValue when it is never
    /// set, so an unset row cannot be told apart by a null check.
    /// </summary>
    public class Office365ActiveUserDetail
    {
        /// <summary>
        /// The date that the data in the report was refresh.
        /// </summary>
        public DateTime ReportRefreshDate { get; set; }

        /// <summary>
        /// User Principal Name
        /// </summary>
        public string UserPrincipalName { get; set; }

        /// <summary>
        /// Indicates whether the user has a Microsoft Exchange license.
        /// </summary>
        public bool HasExchangeLicense { get; set; }

        /// <summary>
        /// Indicates whether the user has a Microsoft OneDrive license.
        /// </summary>
        public bool HasOneDriveLicense { get; set; }

        /// <summary>
        /// Indicates whether the user has a Microsoft SharePoint license.
        /// </summary>
        public bool HasSharePointLicense { get; set; }

        /// <summary>
        /// Indicates whether the user has a Microsoft Skype For Business license.
        /// </summary>
        public bool HasSkypeForBusinessLicense { get; set; }

        /// <summary>
        /// Indicates whether the user has a Yammer license.
        /// </summary>
        public bool HasYammerLicense { get; set; }

        /// <summary>
        /// Indicates whether the user has a Microsoft Teams license.
        /// </summary>
        public bool HasTeamsLicense { get; set; }

        /// <summary>
        /// The date of the last user activity in Exchange.
        /// </summary>
        public DateTime? ExchangeLastActivityDate { get; set; }

        /// <summary>
        /// The date of the last user activity in OneDrive.
        /// </summary>
        public DateTime? OneDriveLastActivityDate { get; set; }

        /// <summary>
        /// The date of the last user activity in SharePoint.
        /// </summary>
        public DateTime? SharePointLastActivityDate { get; set; }

        /// <summary>
        /// The date of the last user activity in Skype For Business.
        /// </summary>
        public DateTime? SkypeForBusinessLastActivityDate { get; set; }

        /// <summary>
        /// The date of the last user activity in Yammer.
        /// </summary>
        public DateTime? YammerLastActivityDate { get; set; }

        /// <summary>
        /// The date of the last user activity in Teams.
        /// </summary>
        public DateTime? TeamsLastActivityDate { get; set; }

        /// <summary>
        /// The date the Microsoft Exchange service license was assigned.
        /// </summary>
        public DateTime? ExchangeLicenseAssignDate { get; set; }

        /// <summary>
        /// The date the Microsoft OneDrive service license was assigned.
        /// </summary>
        public DateTime? OneDriveLicenseAssignDate { get; set; }

        /// <summary>
        /// The date the Microsoft SharePoint service license was assigned.
        /// </summary>
        public DateTime? SharePointLicenseAssignDate { get; set; }

        /// <summary>
        /// The date the Microsoft Skype For Business license was assigned.
        /// </summary>
        public DateTime? SkypeForBusinessLicenseAssignDate { get; set; }

        /// <summary>
        /// The date the Microsoft Yammer license was assigned.
        /// </summary>
        public DateTime? YammerLicenseAssignDate { get; set; }

        /// <summary>
        /// The date the Microsoft Teams license was assigned.
        /// </summary>
        public DateTime? TeamsLicenseAssignDate { get; set; }

    }
}

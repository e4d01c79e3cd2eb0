using System;

namespace MivaVex.SecurityManager.Base.DTO.Licenses
{
    /// <summary>
    /// One user's row from the Microsoft 365 active user detail report: which services the user is
    /// licensed for, when each was last used, and when each license was last assigned.
    /// </summary>
    public class Microsoft365ActiveUserDetailDTO
    {
        /// <summary>
        /// "User principal name" --> From sharepoint users table
        /// </summary>
        public int PrincipalId { get; set; }
        /// <summary>
        /// "Exchange" --> This parameter should be converted
        /// </summary>
        public bool HasExchangeLicense { get; set; }
        /// <summary>
        /// "OneDrive for Business" --> This parameter should be converted
        /// </summary>
        public bool HasOneDriveLicense { get; set; }
        /// <summary>
        /// "SharePoint"  --> This parameter should be converted
        /// </summary>
        public bool HasSharePointLicense { get; set; }
        /// <summary>
        /// "Skype for Business"  --> This parameter should be converted
        /// </summary>
        public bool HasSkypeForBusinessLicense { get; set; }
        /// <summary>
        /// "Yammer" --> This parameter should be converted
        /// </summary>
        public bool HasYammerLicense { get; set; }
        /// <summary>
        /// "Teams" --> This parameter should be converted
        /// </summary>
        public bool HasTeamsLicense { get; set; }
        /// <summary>
        /// "Exchange Last Activity Date"
        /// </summary>
        public DateTime? ExchangeLastActivityDate { get; set; }
        /// <summary>
        /// "OneDrive Last Activity Date"
        /// </summary>
        public DateTime? OneDriveLastActivityDate { get; set; }
        /// <summary>
        /// "SharePoint Last Activity Date"
        /// </summary>
        public DateTime? SharePointLastActivityDate { get; set; }
        /// <summary>
        /// "Skype For Business Activity Date"
        /// </summary>
        public DateTime? SkypeForBusinessLastActivityDate { get; set; }
        /// <summary>
        /// "Yammer Last Activity Date"
        /// </summary>
        public DateTime? YammerLastActivityDate { get; set; }
        /// <summary>
        /// "Teams Last Activity Date"
        /// </summary>
        public DateTime? TeamsLastActivityDate { get; set; }
        /// <summary>
        /// Exchange license last time assigned.
        /// </summary>
        public DateTime? ExchangeLicenseAssignDate { get; set; }
        /// <summary>
        /// OneDrive license last time assigned.
        /// </summary>
        public DateTime? OneDriveLicenseAssignDate { get; set; }
        /// <summary>
        /// SharePoint license last time assigned.
        /// </summary>
        public DateTime? SharePointLicenseAssignDate { get; set; }
        /// <summary>
        /// Skype for Business license last time assigned.
        /// </summary>
        public DateTime? SkypeForBusinessLicenseAssignDate { get; set; }
        /// <summary>
        /// Yammer license last time assigned.
        /// </summary>
        public DateTime? YammerLicenseAssignDate { get; set; }
        /// <summary>
        /// Teams license last time assigned.
        /// </summary>
        public DateTime? TeamsLicenseAssignDate { get; set; }
        /// <summary>
        /// The date the report data was produced; the activity dates above are only as current as
        /// this date.
        /// </summary>
        public DateTime? ReportRefreshDate { get; set; }
    }
}

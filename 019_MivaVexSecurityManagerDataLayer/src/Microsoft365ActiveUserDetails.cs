/*
 * Holds one principal's Microsoft 365 usage within a tenant, linked by tenant and principal ids.
 * For each of Exchange, OneDrive, SharePoint, Skype for Business, Yammer and Teams, it keeps
 * whether a license is held, the last activity date and the license assign date. Every one of
 * these values is nullable, so a missing value is distinct from false or from a real date.
 * ReportRefreshDate stores the refresh date of the usage data.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class Microsoft365ActiveUserDetails
    {
        public int TenantId { get; set; }
        public int PrincipalId { get; set; }
        public bool? HasExchangeLicense { get; set; }
        public bool? HasOneDriveLicense { get; set; }
        public bool? HasSharePointLicense { get; set; }
        public bool? HasSkypeForBusinessLicense { get; set; }
        public bool? HasYammerLicense { get; set; }
        public bool? HasTeamsLicense { get; set; }
        public DateTime? ExchangeLastActivityDate { get; set; }
        public DateTime? OneDriveLastActivityDate { get; set; }
        public DateTime? SharePointLastActivityDate { get; set; }
        public DateTime? SkypeForBusinessLastActivityDate { get; set; }
        public DateTime? YammerLastActivityDate { get; set; }
        public DateTime? TeamsLastActivityDate { get; set; }
        public DateTime? ExchangeLicenseAssignDate { get; set; }
        public DateTime? OneDriveLicenseAssignDate { get; set; }
        public DateTime? SharePointLicenseAssignDate { get; set; }
        public DateTime? SkypeForBusinessLicenseAssignDate { get; set; }
        public DateTime? YammerLicenseAssignDate { get; set; }
        public DateTime? TeamsLicenseAssignDate { get; set; }
        public DateTime? ReportRefreshDate { get; set; }

        public virtual Principal Principals { get; set; }
        public virtual Tenant Tenants { get; set; }
    }
}

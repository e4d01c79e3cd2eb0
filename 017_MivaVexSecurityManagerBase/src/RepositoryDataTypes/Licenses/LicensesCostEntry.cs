/*
 * Row type pairing a principal and the SKU it holds with account status, location fields and the
 * license's list and custom prices. It has no logic.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Licenses
{
    public class LicensesCostEntry
    {
        public int PrincipalId { get; set; }
        public Guid SkuID { get; set; }
        public string User { get; set; }
        public bool? AccountEnabled { get; set; }
        /// <summary>
        /// Unlike AccountEnabled, IsDeleted is not nullable, so a missing value reads as false.
        /// </summary>
        public bool IsDeleted { get; set; }
        public DateTime? LastLoggedIn { get; set; }
        public string Department { get; set; }
        public string Country { get; set; }
        public string UsageLocation { get; set; }
        public string SkuPartNumber { get; set; }
        public string License { get; set; }
        public double? LicensePrice { get; set; }
        public double? CustomLicensePrice { get; set; }
    }
}

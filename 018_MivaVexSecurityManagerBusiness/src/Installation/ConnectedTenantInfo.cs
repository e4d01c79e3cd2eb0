/*
 * Holds one connected tenant's identity, admin account, domains and its scanning, audit and
 * privacy flags, and prints as its display name.
 */
using System;
namespace MivaVex.SecurityManager.Business.Installation
{
    public class ConnectedTenantInfo
    {
        public Guid TenantGuid { get; set; }
        public string DisplayName { get; set; }
        public string AdminAccount { get; set; }
        public bool AdminAccountIsGuestOnTenant { get; set; }
        public bool ScanOneDrive { get; set; }
        public bool StoreAuditLogs { get; set; }
        public string InitialDomain { get; set; }
        public string DefaultDomain { get; set; }
        public bool ProtectOneDrivePrivacy { get; set; }
        public bool ProtectUserPrivacy { get; set; }
        public override string ToString()
        {
            // A null display name becomes an empty string, so ToString never returns null.
            return DisplayName ?? "";
        }
    }
}

/*
 * Settings of a connected tenant: its id, GUID and name, plus the four flags also sent when
 * connecting (audit logs, OneDrive scanning and the two privacy options).
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tenant
{
    [TypeScript]
    public class ConnectedTenantSettingsDTO
    {
        public int TenantId { get; set; }

        public Guid TenantGuid { get; set; }

        public string TenantName { get; set; }

        public bool StoreAuditLogs { get; set; }

        public bool ScanOneDrive { get; set; }

        public bool ProtectUserPrivacy { get; set; }

        public bool ProtectOneDrivePrivacy { get; set; }
    }
}

/*
 * Input for connecting a tenant: tenant GUID, app id, access token, optional authentication code,
 * admin user name and guest flag, and redirect URL. It also carries four flags for OneDrive
 * scanning, privacy and audit log storage.
 */
using System;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tenant
{
    [TypeScript]
    public class ConnectTenantDTO
    {
        public Guid TenantGuid { get; set; }

        public string BootstrapAppId { get; set; }

        public string AccessToken { get; set; }

        [TypeScriptIsNullable]
        public string PointAuthenticationCode { get; set; }

        public string UserName { get; set; }

        public bool AdminAccountIsGuestOnTenant { get; set; }

        public string RedirectUrl { get; set; }

        public bool ScanOneDrive { get; set; }

        public bool ProtectOneDrivePrivacy { get; set; }

        public bool StoreAuditLogs { get; set; }

        public bool ProtectUserPrivacy { get; set; }
    }
}

/*
 * Holds two per-tenant flags: one for storing audit logs and one for OneDrive autodiscovery.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class TenantSpecificSettingsDto
    {
        public bool StoreAuditLogs { get; set; }
        public bool AutodiscoverOneDrive { get; set; }
    }
}

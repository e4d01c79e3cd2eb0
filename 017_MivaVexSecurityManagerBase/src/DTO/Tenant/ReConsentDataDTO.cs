/*
 * Carries the app id and authentication code used to re-consent a tenant.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tenant
{
    [TypeScript]
    public class ReConsentDataDTO
    {
        public string BootstrapAppId { get; set; }

        public string PointAuthenticationCode { get; set; }
    }
}

/*
 * Holds the external sharing capability for sites and for OneDrive separately, using the same enum
 * for both.
 */
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class TenantSharingSettingsDTO
    {
        public ExternalSharingCapabilityEnum SiteSharingCapability { get; set; }

        public ExternalSharingCapabilityEnum OneDriveSharingCapability { get; set; }

    }
}

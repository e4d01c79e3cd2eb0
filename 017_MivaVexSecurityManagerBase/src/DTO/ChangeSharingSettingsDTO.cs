/*
 * Request pairing a list of site ids with one new ExternalSharingCapabilityEnum value; inherits
 * BaseActionDTO.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class ChangeSharingSettingsDTO : BaseActionDTO
    {
        public List<int> SiteIds { get; set; }

        public ExternalSharingCapabilityEnum NewExternalSharingCapability { get; set; }
    }
}

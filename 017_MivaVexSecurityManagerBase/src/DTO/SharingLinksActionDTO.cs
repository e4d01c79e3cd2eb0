/*
 * Request with a list of SharingLinkActionDTO items; SkipFirstNotification carries
 * TypeScriptIgnore, unlike SharingLinks.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class SharingLinksActionDTO : BaseActionDTO
    {
        public List<SharingLinkActionDTO> SharingLinks { get; set; }
        [TypeScriptIgnore]
        public bool SkipFirstNotification { get; set; }
    }
}

/*
 * Request holding one item per sharing link to act on; each item names a principal, an SPObjectID
 * and the associated SharePoint group, all by integer id.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class RemoveUserFromSpecificSharingLinkDTO : BaseActionDTO
    {
        public List<RemoveUserFromLinkActionDTO> SharingLinks { get; set; }
    }

    [TypeScript]
    public class RemoveUserFromLinkActionDTO
    {
        public int PrincipalId { get; set; }
        public int SPObjectID { get; set; }
        public int AssociatedSharePointGroupID { get; set; }
    }
}

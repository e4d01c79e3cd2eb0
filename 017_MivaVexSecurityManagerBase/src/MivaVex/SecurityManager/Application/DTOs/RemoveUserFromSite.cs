/*
 * Request shapes marked for TypeScript generation, pairing a BaseActionDTO with a list of entries
 * that each hold a site collection id and a principal id.
 */
using TypeScriptGenerationAttribute = MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Notifier.DTO;

namespace MivaVex.SecurityManager.Application.DTOs
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class RemoveUserFromSiteDTO: BaseActionDTO
    {
        public List<RemoveUserFromSiteDetailsDTO> RemoveUserFromSiteDetailsDTO { get; set; }

    }

    [TypeScriptGenerationAttribute.TypeScript]
    public class RemoveUserFromSiteDetailsDTO
    {
        public int SiteCollectionID { get; set; }
        public int PrincipalId { get; set; }
    }
}

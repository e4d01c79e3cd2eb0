/*
 * Carries the ids of the sites to archive and a comment, in addition to the members inherited from
 * BaseActionDTO.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Sites
{
    [TypeScript]
    public class ArchiveSiteDTO: BaseActionDTO
    {
        public List<int> SiteIds { get; set; }
        public string Comment { get; set; }
    }
}

/*
 * Request to create a manual inactive content review for a tenant, named by integer id and GUID
 * string, over the given site ids.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class CreateManualInactiveContentReviewDTO
    {
        public int TenantId { get; set; }    

        public string TenantGuid { get; set; }
        
        public IEnumerable<int> SiteIds { get; set; }
    }
}

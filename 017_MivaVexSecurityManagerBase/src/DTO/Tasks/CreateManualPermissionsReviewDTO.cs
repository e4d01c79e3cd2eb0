/*
 * Request to create a manual permissions review for one tenant, named by integer id and GUID
 * string, over the given site ids.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class CreateManualPermissionsReviewDTO
    {
        public int TenantId { get; set; }

        public string TenantGuid { get; set; }
        
        public IEnumerable<int> SiteIds { get; set; }
    }
}

/*
 * Asks about one site in a tenant. The query can be narrowed to a specific permissions review id
 * or task id, and both of those ids are nullable.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class PermissionsReviewSiteCheckDTO
    {
        public int TenantDatabaseId { get; set; } 
        public int SiteId { get; set; }

        [TypeScriptIsNullable] 
        public int? PermissionsReviewId { get; set; }

        [TypeScriptIsNullable]
        public int? TaskId { get; set; }
    }

}

/*
 * Carries a tenant id, a list of root web database ids and one SharePoint object database id as
 * plain settable values.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Sites
{
    [TypeScript]
    public class SiteIdsFromSpObjectIdsDTO
    {
        public int TenantId { get; set; }
        public List<int> RootWebDatabaseIds { get; set; }
        public int SharePointObjectDatabaseId { get; set; }
    }
}

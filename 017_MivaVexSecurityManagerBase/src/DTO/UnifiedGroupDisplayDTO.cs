/*
 * Display data for a unified group: display and tenant names, tenant GUID, root site URL, group
 * object id, optional database ids, and a Teams flag.
 */
using System;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class UnifiedGroupDisplayDTO
    {
        public string DisplayName { get; set; }
        public string TenantName { get; set; }
        public Guid TenantGuid { get; set; }
        public string RootSiteUrl { get; set; }
        public Guid GroupObjectId { get; set; }
        public int? TenantDatabaseId { get; set; }
        public int? GroupDatabaseId { get; set; }
        public bool IsTeamsGroup { get; set; }
    }
}

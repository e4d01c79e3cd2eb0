/*
 * Display data for a team: display and tenant names, tenant GUID, root site URL, team object id,
 * optional database ids, and whether the user is a global admin.
 */
using System;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class TeamDisplayDTO
    {
        public string DisplayName { get; set; }
        public string TenantName { get; set; }
        public Guid TenantGuid { get; set; }
        public string RootSiteUrl { get; set; }
        public Guid TeamObjectId { get; set; }
        public int? TenantDatabaseId { get; set; }
        public int? TeamDatabaseId { get; set; }
        public bool IsUserGlobalAdmin { get; set; }
    }
}

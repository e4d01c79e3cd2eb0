/*
 * One unified group as seen for a single user: name, role and object id, the tenant and site
 * Guids, and the source user's name.
 */
using System;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class SingleUserUnifiedGroup
    {
        public string DisplayName { get; set; }
        public string Role { get; set; }
        public string GroupObjectId { get; set; }
        public Guid TenantGuid { get; set; }
        public string SourceUserName { get; set; }
        public Guid BelongingSiteGuid { get; set; }
    }
}

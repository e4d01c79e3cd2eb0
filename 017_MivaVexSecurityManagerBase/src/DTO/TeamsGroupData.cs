/*
 * Marked obsolete, so the compiler warns on use; holds a group object id with optional tenant and
 * group identifiers.
 */
using System;

namespace MivaVex.SecurityManager.Base.DTO
{
    [Obsolete]
    public class TeamsGroupData
    {
        public Guid GroupObjectId { get; set; }

        public int? TenantDatabaseId { get; set; }

        public Guid? TenantGuid { get; set; }

        public int? GroupDatabaseId { get; set; }
    }
}

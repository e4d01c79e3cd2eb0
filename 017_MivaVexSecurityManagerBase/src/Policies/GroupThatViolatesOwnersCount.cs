/*
 * Data row for a group in owner-count checks: site, unified group id, GUID, name, site type, and
 * separate principal ids for owners and members.
 */
using MivaVex.SecurityManager.Base.Enums;
using System;

namespace MivaVex.SecurityManager.Base.Policies
{
    public class GroupThatViolatesOwnersCount
    {
        public int SiteId { get; set; }

        public int UnifiedGroupId { get; set; }

        public Guid GroupGuid { get; set; }

        public int OwnersPrincipalId { get; set; }

        public int MembersPrincipalId { get; set; }

        public string GroupName { get; set; }

        public SiteTypeEnum SiteType { get; set; }
    }
}

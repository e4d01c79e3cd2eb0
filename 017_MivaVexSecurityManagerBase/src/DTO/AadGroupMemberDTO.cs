/*
 * Carries a batch of role assignments, each pairing a principal's database id with its parent Aad
 * group's database id and a member-type role, alongside the action fields inherited from
 * BaseActionDTO.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class AadGroupMemberDTO : BaseActionDTO
    {
        public List<AadGroupUserRole> Principals { get; set; }
    }

    [TypeScript]
    public class AadGroupUserRole
    {
        public int PrincipalDatabaseId { get; set; }

        public int ParentAadGroupPrincipalDatabaseId { get; set; }

        public UnifiedGroupMemberTypeEnum RoleType { get; set; }
    }
}

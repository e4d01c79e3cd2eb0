/*
 * Carries principals to assign roles in unified groups, plus a nullable flag for requests coming
 * from the user access report. The second constructor fills the list by crossing every group with
 * every principal.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class UnifiedGroupMemberDTO : BaseActionDTO
    {
        /// <summary>
        /// Leaves Principals null until it is set.
        /// </summary>
        public UnifiedGroupMemberDTO()
        {
        }

        /// <summary>
        /// Pairs every principal with every group, as member and owner, so that each leaves the
        /// groups whole.
        /// </summary>
        public UnifiedGroupMemberDTO(int tenantId, List<int> groupIds, IEnumerable<PrincipalInfo> principals)
        {
            TenantId = tenantId;
            // Builds a group-major cross product with every entry set to OwnerMember. For example,
            // groups [1, 2] and principals A, B give (A,1), (B,1), (A,2), (B,2). The principals
            // sequence is enumerated once per group, and empty input on either side gives an empty
            // list.
            Principals = groupIds.SelectMany(groupId => principals.Select(principal => new UnifiedGroupUserRole
            {
                PrincipalDatabaseId = principal.PrincipalID,
                GroupDatabaseId = groupId,
                RoleType = UnifiedGroupMemberTypeEnum.OwnerMember
            })).ToList();
        }

        public List<UnifiedGroupUserRole> Principals { get; set; }

        [TypeScriptIsNullable]
        public bool? IsFromUserAccessReport { get; set; }
    }

    [TypeScript]
    public class UnifiedGroupUserRole
    {
        public int PrincipalDatabaseId { get; set; }

        public int GroupDatabaseId { get; set; }

        public UnifiedGroupMemberTypeEnum RoleType { get; set; }
    }
}

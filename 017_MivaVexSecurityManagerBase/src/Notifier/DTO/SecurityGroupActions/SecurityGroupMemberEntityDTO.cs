/*
 * Entity record for a principal in a named group, keeping the principal type and group display
 * name; the constructor takes principal type before display name, unlike most sibling records.
 * ConnectedUnifiedGroupId starts null.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.SecurityGroupActions
{
    [TypeScript]
    public class SecurityGroupMemberEntityDTO: EntityDTO
    {
        public string GroupDisplayName { get; set; }
        public PrincipalTypeEnum PrincipalType { get; set; }
        [TypeScriptIsNullable]
        public int? ConnectedUnifiedGroupId { get; set; }
        public UnifiedGroupMemberTypeEnum RoleType { get; set; }

        public SecurityGroupMemberEntityDTO(int principalId, PrincipalTypeEnum principalType, string principalDisplayName, string groupDisplayName, int index) : base(principalId, principalDisplayName, index)
        {
            PrincipalType = principalType;
            GroupDisplayName = groupDisplayName;
            // RoleType always starts as Member; a caller sets it afterwards for any other role.
            RoleType = UnifiedGroupMemberTypeEnum.Member;
        }
    }
}

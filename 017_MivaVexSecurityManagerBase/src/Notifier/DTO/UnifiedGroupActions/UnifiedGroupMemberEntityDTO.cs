/*
 * Entity record for a principal's place in a group, with three constructors filling different
 * fields: a plain one marks the principal a user, a group one sets group, role and security-group
 * flag, and a security-group one chains into the group one.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.UnifiedGroupActions
{
    [TypeScript]
    public class UnifiedGroupMemberEntityDTO : EntityDTO
    {
        public int GroupId { get; set; }
        public string GroupDisplayName { get; set; }
        public UnifiedGroupMemberTypeEnum RoleType { get; set; }
        [TypeScriptIsNullable]
        public bool? IsAddAction { get; set; }
        /// <summary>
        /// Get-only, so only a constructor sets it: null from the plain constructor, false by
        /// default from the group one, true from the security-group one.
        /// </summary>
        [TypeScriptIsNullable]
        public bool? IsSecurityGroup { get; }
        [TypeScriptIsNullable]
        public PrincipalTypeEnum? PrincipalType { get; set; }

        public UnifiedGroupMemberEntityDTO(int principalId, string principalDisplayName, int index) : base(principalId, principalDisplayName, index)
        {
            PrincipalType = PrincipalTypeEnum.User;
        }

        /// <summary>
        /// The argument named membersAffected is passed to EntityDTO as Index; PrincipalType stays
        /// null here.
        /// </summary>
        public UnifiedGroupMemberEntityDTO(int groupMemberPrincipalID, string displayName, int unifiedGroupID, string groupTitle, UnifiedGroupMemberTypeEnum roleType, int membersAffected = 0, bool isSecurityGroup = false) : base(groupMemberPrincipalID, displayName, membersAffected)
        {
            RoleType = roleType;
            GroupId = unifiedGroupID;
            GroupDisplayName = groupTitle;
            IsSecurityGroup = isSecurityGroup;
        }

        /// <summary>
        /// Chains with role Member and passes index as the membersAffected argument, then
        /// overwrites the false default with true.
        /// </summary>
        public UnifiedGroupMemberEntityDTO(int userPrincipalId, string principalDisplayName, int groupPrincipalId, string groupDisplayName, int index) : this(userPrincipalId, principalDisplayName, groupPrincipalId, groupDisplayName, UnifiedGroupMemberTypeEnum.Member, index)
        {
            IsSecurityGroup = true;
        }
    }
}

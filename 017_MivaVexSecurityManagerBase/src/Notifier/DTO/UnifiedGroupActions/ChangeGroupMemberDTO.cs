using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.UnifiedGroupActions
{
    /// <summary>
    /// Used to send details for an entity that has been added or removed from a group 
    /// </summary>
    [TypeScript]
    public class ChangeGroupMemberDTO : UnifiedGroupMemberEntityDTO
    {
        /// <summary>
        /// Both flags start false and are set by the caller after construction.
        /// </summary>
        public bool IsRemovedAsOwner { get; set; }
        public bool IsAddedAsMember { get; set; }

        /// <summary>
        /// Always leaves IsSecurityGroup false, because the default argument is used.
        /// </summary>
        public ChangeGroupMemberDTO(int principalId, string principalDisplayName, int groupId, string groupDisplayName, UnifiedGroupMemberTypeEnum roleType, int index) : base(principalId, principalDisplayName, groupId, groupDisplayName, roleType, index)
        {

        }
    }
}

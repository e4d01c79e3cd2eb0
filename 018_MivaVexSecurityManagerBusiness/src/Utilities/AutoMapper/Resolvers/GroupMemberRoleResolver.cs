/*
 * Combines a group membership record's member, owner and external booleans into one flags value
 * for an AutoMapper member mapping.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Resolvers
{
    public class GroupMemberRoleResolver : IMemberValueResolver<object, object, UnifiedGroupMembershipInfo, UnifiedGroupMemberTypeEnum>
    {
        public UnifiedGroupMemberTypeEnum Resolve(object source, object destination, UnifiedGroupMembershipInfo unifiedGroupMembership, UnifiedGroupMemberTypeEnum destMember, ResolutionContext context)
        {
            // Starts from the enum's zero value, so a record with none of the three flags set maps
            // to that zero value. For example, IsMember and IsOwner both true and IsExternalUser
            // false give Member | Owner.
            UnifiedGroupMemberTypeEnum role = default;
            if (unifiedGroupMembership.IsMember) role |= UnifiedGroupMemberTypeEnum.Member;
            if (unifiedGroupMembership.IsOwner) role |= UnifiedGroupMemberTypeEnum.Owner;
            if (unifiedGroupMembership.IsExternalUser) role |= UnifiedGroupMemberTypeEnum.External;

            return role;
        }
    }
}

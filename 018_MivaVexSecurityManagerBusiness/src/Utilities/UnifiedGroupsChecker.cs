/*
 * Maps principal ids to the unified group they stand for, recording whether each principal is that
 * group's members principal or its owners principal.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public class UnifiedGroupsChecker
    {
        /// <summary>
        /// One entry per principal id; a group with both principal ids set adds two entries.
        /// </summary>
        private readonly Dictionary<int, UnifiedGroupPrincipalInfo> _principalUnifiedGroupIdLookup = new Dictionary<int, UnifiedGroupPrincipalInfo>();

        public UnifiedGroupsChecker(List<UnifiedGroupData> unifiedGroups)
        {
            // If a principal id occurs more than once, the last write wins; within one group the
            // owner entry is written after the member entry.
            unifiedGroups.ForEach(x =>
            {
                if (x.MembersPrincipalID.HasValue)
                {
                    this._principalUnifiedGroupIdLookup[x.MembersPrincipalID.Value] = new UnifiedGroupPrincipalInfo { ConnectedUnifiedGroupId = x.ID, PrincipalId = x.MembersPrincipalID.Value, RoleType = UnifiedGroupMemberTypeEnum.Member };
                }
                if(x.OwnersPrincipalID.HasValue)
                {
                    this._principalUnifiedGroupIdLookup[x.OwnersPrincipalID.Value] = new UnifiedGroupPrincipalInfo { ConnectedUnifiedGroupId = x.ID, PrincipalId = x.OwnersPrincipalID.Value, RoleType = UnifiedGroupMemberTypeEnum.Owner};
                }
            });
        }

        /// <summary>
        /// Returns null when the principal is not tied to any unified group.
        /// </summary>
        public int? GetRelatedUnifiedGroupFromPrincipalId(int principalId)
        {
            if(!this._principalUnifiedGroupIdLookup.TryGetValue(principalId, out var principalInfo))
            {
                return null;
            }

            return principalInfo.ConnectedUnifiedGroupId;
        }

        /// <summary>
        /// On a miss the out value is null and the method returns false.
        /// </summary>
        public bool TryGetUnifiedGroupPrincipalInfo(int principalId, out UnifiedGroupPrincipalInfo unifiedGroupPrincipalInfo)
        {
            unifiedGroupPrincipalInfo = null;
            if (!this._principalUnifiedGroupIdLookup.TryGetValue(principalId, out var principalInfo))
            {
                return false;
            }
            unifiedGroupPrincipalInfo = principalInfo;
            return true;
        }
    }

    public class UnifiedGroupPrincipalInfo
    {
        public int PrincipalId { get; set; }
        public int ConnectedUnifiedGroupId { get; set; }
        public UnifiedGroupMemberTypeEnum RoleType {get;set;}
    }
}

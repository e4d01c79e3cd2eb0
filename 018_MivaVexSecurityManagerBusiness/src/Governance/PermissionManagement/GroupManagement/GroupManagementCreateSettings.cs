/*
 * Carries the inputs for creating a group: name, description, owner, initial members, target
 * object, membership rules and permission levels, as plain settable properties without checks.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.Governance.PermissionManagement.GroupManagement
{
    public class GroupManagementCreateSettings
    {
        public string GroupName { get; set; }

        public string GroupDescription { get; set; }

        public SPDocKitUserInfo Owner { get; set; }

        public List<SPDocKitUserInfo> GroupMembers { get; set; }

        public MivaVex.SecurityManager.Base.Model.ClientObjectIdentity ObjectIdentity { get; set; }

        /// <summary>
        /// Flags enum whose values combine: Creator | Owner is 3 and selects both, while None is 0
        /// and selects neither.
        /// </summary>
        [Flags]
        public enum DefaultUserToAddEnum
        {
            None = 0,
            Creator = 1,
            Owner = 2
        }

        public DefaultUserToAddEnum DefaultUser { get; set; }

        /// <summary>
        /// Each default member has value zero, so a new settings object has membership visible to
        /// GroupMembers, editable by GroupOwner, and DefaultUser None.
        /// </summary>
        public enum MembershipViewEnum
        {
            GroupMembers = 0,
            Everyone = 1
        }
        
        public enum MembershipEditEnum
        {
            GroupOwner = 0,
            GroupMembers = 1
        }

        /// <summary>
        /// Who can view the membership of the group
        /// </summary>
        public MembershipViewEnum GroupMembershipViewPermission { get; set; }
        
        /// <summary>
        /// Who can edit the membership of the group
        /// </summary>
        public MembershipEditEnum GroupMembershipEditPermission { get; set; }

        public bool AllowRequestsToJoinOrLeaveGroup { get; set; }

        public bool AutoAcceptRequests { get; set; }

        public string MembershipEmailRequest { get; set; }

        public GroupPermissionLevel[] GroupPermissionLevels { get; set; }

        /// <summary>
        /// Id and name of one permission level. As a struct, an element read into a variable is a
        /// copy, so changes to that copy do not reach the array.
        /// </summary>
        public struct GroupPermissionLevel
        {
            public long Id;
            public string Name;
        }
    }
}

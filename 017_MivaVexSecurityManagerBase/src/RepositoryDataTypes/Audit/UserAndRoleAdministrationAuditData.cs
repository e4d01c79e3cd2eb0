/*
 * Azure AD user and role administration audit record that turns user additions, user deletions and
 * role membership changes into action text. The role name comes from a "Role.DisplayName" entry in
 * the lazily parsed ModifiedProperties JSON. The target user is the inherited Item, and the target
 * user type is always Unknown.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Alerts;
using MivaVex.SecurityManager.Base.Alerts.Filters.Filterables;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    public class UserAndRoleAdministrationAuditData : AzureActiveDirectoryAuditData, ITargetUserFilterable
    {
        private List<ModifiedJsonPropertyWithOldValue> _modifiedProperties;

        /// <summary>
        /// Parsed on the first read and cached; a JSON "null" result is not cached, so it parses
        /// again next time.
        /// </summary>
        public List<ModifiedJsonPropertyWithOldValue> RoleMembershipModifiedProperties
        {
            get
            {
                if (_modifiedProperties != null)
                {
                    return _modifiedProperties;
                }
                else
                {
                    _modifiedProperties = JsonConvert.DeserializeObject<List<ModifiedJsonPropertyWithOldValue>>(ModifiedProperties);
                    return _modifiedProperties;
                }
            }
        }

        /// <summary>
        /// Matches "Role.DisplayName" exactly, case-sensitively, and prefers NewValue, falling back
        /// to OldValue when NewValue is empty. For example, a removal with NewValue "" and OldValue
        /// "Reader" gives "Reader". No matching entry gives null.
        /// </summary>
        public string Role
        {
            get
            {
                var roleDisplayName = RoleMembershipModifiedProperties.FirstOrDefault(x => x.Name == "Role.DisplayName");
                if (roleDisplayName == null)
                {
                    return null;
                }
                return string.IsNullOrEmpty(roleDisplayName.NewValue) ? roleDisplayName.OldValue : roleDisplayName.NewValue;
            }
        }

        public string TargetUser => Item;

        public AuditEventUserTypeEnum TargetUserType => AuditEventUserTypeEnum.Unknown;

        /// <summary>
        /// Handles four operations and uses Role only for the two membership cases; any other
        /// operation throws ArgumentNullException naming RealOperationName.
        /// </summary>
        public virtual string CreateActionText()
        {
            if (IsOperation(AlertAuditDefinitions.AddUser))
            {
                return "Added new user " + TargetUser;
            }
            if (IsOperation(AlertAuditDefinitions.DeleteUser))
            {
                return "Deleted user " + TargetUser;
            }
            if (IsOperation(AlertAuditDefinitions.AddMemberToRole))
            {
                return "User " + TargetUser + " added to role " + Role;
            }
            if (IsOperation(AlertAuditDefinitions.RemoveMemberFromRole))
            {
                return "User " + TargetUser + " removed from role " + Role;
            }

            throw new ArgumentNullException("Action text is not defined for " + RealOperationName + ".");
        }
    }
}

using System.Linq;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO.Enums;

namespace MivaVex.SecurityManager.SPO.Model
{
    public partial class ClientCSOMListItem
    {
        public override string CreatedByDisplayName => (_item["Author"] as FieldUserValue)?.LookupValue;

        public override string ModifiedByDisplayName => (_item["Editor"] as FieldUserValue)?.LookupValue;

        /// <summary>
        /// Null when the item is not checked out.
        /// </summary>
        public override string CheckedOutByDisplayName => (_item["CheckoutUser"] as FieldUserValue)?.LookupValue;

        public override bool DoesUserHavePermissions(ClientUser user, BasePermissionsEnum permissions)
        {
            var effective = _item.GetUserEffectivePermissions(user.LoginName);
            _context.ExecuteQueryCustomMivaVex();
            return EffectivePermissions.HasAll(effective.Value, permissions);
        }

        public override void AddRoleAssignment(SPDocKitRoleAssignment roleAssignment)
        {
            AddRoleAssignment(roleAssignment.Member, roleAssignment.RoleDefinitionBindings.ToList());
        }
    }
}

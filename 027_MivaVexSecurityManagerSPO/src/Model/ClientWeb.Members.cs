using System.Linq;
using MivaVex.SecurityManager.SPO.Enums;

namespace MivaVex.SecurityManager.SPO.Model
{
    public partial class ClientWeb
    {
        public override bool DoesUserHavePermissions(ClientUser user, BasePermissionsEnum permissions)
        {
            var effective = _web.GetUserEffectivePermissions(user.LoginName);
            _context.ExecuteQueryCustomMivaVex();
            return EffectivePermissions.HasAll(effective.Value, permissions);
        }

        public override void AddRoleAssignment(SPDocKitRoleAssignment roleAssignment)
        {
            AddRoleAssignment(roleAssignment.Member, roleAssignment.RoleDefinitionBindings.ToList());
        }
    }
}

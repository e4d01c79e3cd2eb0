/*
 * Checks how SharePoint permission kinds become named, grouped and ordered entries through
 * BasePermissionsUtilites. One test starts from a list of values, the other from the mask of a
 * role definition read through ClientRoleDefinition.
 */
using System.Linq;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Model;
using Xunit;

namespace Security.Tests.Business
{
    public class BasePermissionsUtilitesTests
    {
        [Fact]
        public void GetBasePermissions_LeavesOutMasks_AndNamesGroupsAndOrdersTheRest()
        {
            var permissions = BasePermissionsUtilites.GetBasePermissions(new[]
            {
                PermissionTypesEnum.FullMask, PermissionTypesEnum.ViewListItems, PermissionTypesEnum.EmptyMask,
                PermissionTypesEnum.CancelCheckout, PermissionTypesEnum.ListFullMask, PermissionTypesEnum.ManageSubwebs
            });

            // Of six inputs only three come back: the three mask values are left out, and
            // CancelCheckout reads as Override List Behaviors.
            Assert.Equal(new[] { "View Items", "Override List Behaviors", "Create Subsites" }, permissions.Select(p => p.Name));
            Assert.Equal(new[] { "List Permissions", "List Permissions", "Site Permissions" }, permissions.Select(p => p.Group));
            // The results keep input order, while each carries its own Order value (5, 1, 14), so
            // Order is not used to sort this list.
            Assert.Equal(new[] { 5, 1, 14 }, permissions.Select(p => p.Order));
        }

        [Fact]
        public void RoleDefinitionMask_BecomesItsSinglePermissions_ByName()
        {
            var roleDefinition = new RoleDefinition(null, null);
            // Three separate kinds are set on the role's mask one at a time.
            roleDefinition.BasePermissions.Set(PermissionKind.ViewListItems);
            roleDefinition.BasePermissions.Set(PermissionKind.ManageSubwebs);
            roleDefinition.BasePermissions.Set(PermissionKind.EnumeratePermissions);

            var permissions = new ClientRoleDefinition(roleDefinition).BasePermissions.ToList();

            // The mask splits into exactly the three kinds set, which then get display names the
            // same way as in the first test.
            Assert.Equal(new[] { "ViewListItems", "ManageSubwebs", "EnumeratePermissions" }, permissions.Select(p => p.ToString()));
            Assert.Equal(new[] { "View Items", "Create Subsites", "Enumerate Permissions" }, BasePermissionsUtilites.GetBasePermissions(permissions).Select(p => p.Name));
        }
    }
}

/*
 * Gives the client-object-model list item its author, editor and checkout names, a permission
 * check, role assignment forwarding and the field set to load with it. The three names read field
 * values held on the item, so they depend on a load that used GetIncludeExpression. The permission
 * check makes a server round trip of its own on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO.Enums;

namespace MivaVex.SecurityManager.SPO.Model
{
    public partial class ClientCSOMListItem
    {
        /// <summary>
        /// A null value, or one that is not a user field, gives null through the as cast.
        /// </summary>
        public override string CreatedByDisplayName => (_item["Author"] as FieldUserValue)?.LookupValue;

        public override string ModifiedByDisplayName => (_item["Editor"] as FieldUserValue)?.LookupValue;

        /// <summary>
        /// Null when the item is not checked out.
        /// </summary>
        public override string CheckedOutByDisplayName => (_item["CheckoutUser"] as FieldUserValue)?.LookupValue;

        public override bool DoesUserHavePermissions(ClientUser user, BasePermissionsEnum permissions)
        {
            // Only queued here. The next line sends it, so each call costs one request and nothing
            // is cached.
            var effective = _item.GetUserEffectivePermissions(user.LoginName);
            _context.ExecuteQueryCustomMivaVex();
            // True only if every permission set in the mask is granted, so an empty mask gives
            // true.
            return EffectivePermissions.HasAll(effective.Value, permissions);
        }

        public override void AddRoleAssignment(SPDocKitRoleAssignment roleAssignment)
        {
            AddRoleAssignment(roleAssignment.Member, roleAssignment.RoleDefinitionBindings.ToList());
        }
        /// <summary>
        /// The fields the item's properties read without loading them; includeRoleAssignments
        /// adds the role assignments with member and bindings.
        /// </summary>
        public static Expression<Func<ListItem, object>>[] GetIncludeExpression(bool includeRoleAssignments)
        {
            var includeExpressions = new List<Expression<Func<ListItem, object>>>();
            includeExpressions.Add(i => i.Id);
            includeExpressions.Add(i => i.DisplayName);
            includeExpressions.Add(i => i.FileSystemObjectType);
            includeExpressions.Add(i => i.HasUniqueRoleAssignments);
            includeExpressions.Add(i => i["UniqueId"]);
            includeExpressions.Add(i => i["FileRef"]);
            includeExpressions.Add(i => i["FileLeafRef"]);
            includeExpressions.Add(i => i["EncodedAbsUrl"]);
            includeExpressions.Add(i => i["Created"]);
            includeExpressions.Add(i => i["Modified"]);
            // Author, Editor and CheckoutUser are the values that the display-name properties
            // above cast to user fields.
            includeExpressions.Add(i => i["Author"]);
            includeExpressions.Add(i => i["Editor"]);
            includeExpressions.Add(i => i["CheckoutUser"]);

            if (includeRoleAssignments)
            {
                // Each assignment's principal id, member and bindings come back in the same
                // request as the item.
                includeExpressions.Add(i => i.RoleAssignments.Include(ra => ra.PrincipalId, ra => ra.Member, ra => ra.RoleDefinitionBindings));
            }

            return includeExpressions.ToArray();
        }
    }
}

/*
 * Exposes a CSOM RoleDefinition through SPDocKitRoleDefinition. ID, name, description and
 * role-type flags are read straight from the wrapped object. Its permission mask is turned into a
 * list of PermissionTypesEnum values by name, and BasePermissionsId sums those values as bit
 * positions.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Utils;

namespace MivaVex.SecurityManager.SPO.Model
{
    internal class ClientRoleDefinition:SPDocKitRoleDefinition
    {

        #region Fields
        private readonly RoleDefinition _roleDefinition;
        #endregion

        #region Constructors
        public ClientRoleDefinition(RoleDefinition roleDefinition)
        {
            _roleDefinition = roleDefinition;
        }
        #endregion
        #region CLass Methods and Properties
        public override int ID
        {
            get { return _roleDefinition.Id; }
        }

        public override long BasePermissionsId
        {
            get
            {
                long basePermissionsId = 0;
                foreach (var perm in BasePermissions)
                {
                    // Treats each permission's numeric value as a bit position: values 1 and 3
                    // give 2 + 8 = 10, and an empty list gives 0.
                    basePermissionsId += Convert.ToInt64(Math.Pow(2, (int) perm));
                }
                return basePermissionsId;
            }
        }
       
        public override string Name
        {
            get { return _roleDefinition.Name; }
        }

        public override string Description
        {
            get { return _roleDefinition.Description; }
        }

        public override bool IsGuestRole
        {
            get { return _roleDefinition.RoleTypeKind == RoleType.Guest; }
        }

        public override bool IsWebOnlyLimitedAccessRole
        {
            get { return _roleDefinition.RoleTypeKind == RoleType.WebOnlyLimitedAccess; }
        }

        public override bool IsSystemRole
        {
            get { return (int)(_roleDefinition.RoleTypeKind) == 255; }
        }

        public override IEnumerable<PermissionTypesEnum> BasePermissions
        {
            get 
            {
                var clientPermissions = new List<PermissionTypesEnum>();
                var permissionKinds = Enum.GetValues(typeof(PermissionKind));

                foreach (PermissionKind permissionKind in permissionKinds)
                {
                    switch (permissionKind)
                    {
                        // EmptyMask (no rights) and FullMask (all rights) are not single rights,
                        // so they are skipped.
                        case PermissionKind.EmptyMask:
                        case PermissionKind.FullMask:
                            break;
                        default:
                            if (_roleDefinition.BasePermissions.Has( permissionKind))
                            {
                                // Maps by name, so PermissionTypesEnum needs a member for every
                                // PermissionKind name the mask contains, or Enum.Parse throws
                                // ArgumentException.
                                var currentPermission = (PermissionTypesEnum) Enum.Parse(typeof (PermissionTypesEnum), permissionKind.ToString());
                                clientPermissions.Add(currentPermission);
                            }
                            break;
                    }
                }
                return clientPermissions;
            }
        }

        public override bool IsAdminRole
        {
            get { return _roleDefinition.RoleTypeKind == RoleType.Administrator; }
        }

        /// <summary>
        /// The raw CSOM object, which the object cache and ClientRoleAssignment use when storing
        /// definitions and building binding collections.
        /// </summary>
        public RoleDefinition RoleDefinition
        {
            get { return _roleDefinition; }
        }

        #endregion
    }
}

using System;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO.Enums;

namespace MivaVex.SecurityManager.SPO.Model
{
    /// <summary>
    /// Compares a mask of <see cref="BasePermissionsEnum"/> with the permissions SharePoint grants:
    /// bit n of the mask stands for the permission kind n + 1.
    /// </summary>
    internal static class EffectivePermissions
    {
        public static bool HasAll(BasePermissions granted, BasePermissionsEnum permissions)
        {
            foreach (PermissionKind kind in Enum.GetValues(typeof(PermissionKind)))
            {
                if (kind == PermissionKind.EmptyMask || kind == PermissionKind.FullMask)
                    continue;

                if (((ulong)permissions & (1UL << ((int)kind - 1))) != 0 && !granted.Has(kind))
                    return false;
            }

            return true;
        }
    }
}

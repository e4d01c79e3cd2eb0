/*
 * Stores site permissions in a public HashSet that starts empty. The base class's protected
 * DatabaseIds reads and writes that same set, so IntersectWith assigns the narrowed ids through it
 * and CanAccessObject checks them there.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Base.RoleBasedSecurity
{
    public class PointUserSitePermissions : PointUserPermissionsBase<PointUserSitePermissions>
    {
        /// <summary>
        /// An empty initial set keeps the base checks working without null handling;
        /// HasAnyPermission then depends on global read alone.
        /// </summary>
        public PointUserSitePermissions()
        {
            DatabaseIdsWithPermissions = new HashSet<int>();
        }

        public HashSet<int> DatabaseIdsWithPermissions { get; set; }

        protected override HashSet<int> DatabaseIds
        {
            get => DatabaseIdsWithPermissions;
            set => DatabaseIdsWithPermissions = value;
        }
    }
}

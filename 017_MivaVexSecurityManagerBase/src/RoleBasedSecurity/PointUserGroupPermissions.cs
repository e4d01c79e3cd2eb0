/*
 * Holds permissions in a public, settable HashSet that starts empty. The protected DatabaseIds
 * that the generic base requires is routed to this set, so IntersectWith, CanAccessObject and
 * CopyToTable all read and write the same collection.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Base.RoleBasedSecurity
{
    public class PointUserGroupPermissions : PointUserPermissionsBase<PointUserGroupPermissions>
    {
        /// <summary>
        /// Starting with an empty set rather than null means HasAnyPermission and CopyToTable see
        /// "no ids" instead of a missing set.
        /// </summary>
        public PointUserGroupPermissions()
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

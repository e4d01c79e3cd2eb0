/*
 * Keeps the ids in a public HashSet that is empty at construction and exposed to the generic base
 * as DatabaseIds. Every base operation (narrowing, access checks and table export) therefore works
 * on this one set.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Base.RoleBasedSecurity
{
    public class PointUserSubordinates : PointUserPermissionsBase<PointUserSubordinates>
    {
        /// <summary>
        /// Initialising the set means a new instance has no ids but a non-null collection, so
        /// CopyToTable throws only when global read is also absent.
        /// </summary>
        public PointUserSubordinates()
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

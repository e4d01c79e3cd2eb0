/*
 * Models a user's permissions as a flag enum plus an optional set of database ids, and turns them
 * into access decisions and a table-valued id filter. The non-generic class answers flag
 * questions. The generic class is parameterised by its own concrete type; it adds an id set
 * supplied by each derived class and creates new instances of that type when narrowing. Global
 * read access overrides the id set throughout: CanAccessObject grants every id, and IntersectWith
 * passes the input ids through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.TableTypes;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.Standard.Reflection;

namespace MivaVex.SecurityManager.Base.RoleBasedSecurity
{
    public class PointUserPermissionsBase
    {
        /// <summary>
        /// Each property tests a single flag with HasFlag, so several can be true at once when
        /// PointRolePermissions combines flags.
        /// </summary>
        public bool HasGlobalReadAccess => PointRolePermissions.HasFlag(PointRBSBasePermissionsEnum.GlobalRead);
        public bool HasGlobalWriteAccess => PointRolePermissions.HasFlag(PointRBSBasePermissionsEnum.GlobalWrite);
        public bool HasPerSiteAccess => PointRolePermissions.HasFlag(PointRBSBasePermissionsEnum.SiteRead);
        public bool HasExchangeLogReadAccess => PointRolePermissions.HasFlag(PointRBSBasePermissionsEnum.ExchangeLogRead);
        public bool HasLicenseReportReadAccess => PointRolePermissions.HasFlag(PointRBSBasePermissionsEnum.LicenseReportRead);
        /// <summary>
        /// True whenever any flag is set, including flags that have no dedicated property above.
        /// </summary>
        public bool HasAnyBasePermission => PointRolePermissions != PointRBSBasePermissionsEnum.None;

        public PointRBSBasePermissionsEnum PointRolePermissions { get; set; }
    }

    /// <summary>
    /// The self-referencing constraint together with new() lets both the static and the instance
    /// helpers create fresh instances of the concrete derived type.
    /// </summary>
    public abstract class PointUserPermissionsBase<T> : PointUserPermissionsBase where T : PointUserPermissionsBase<T>, new()
    {
        /// <summary>
        /// Storage is left to the derived class, which exposes the set under its own public
        /// property.
        /// </summary>
        protected abstract HashSet<int> DatabaseIds { get; set; }

        /// <summary>
        /// Returns a new instance and never changes this one; the flags are copied as they are.
        /// With global read the given ids are taken whole; otherwise only ids present in both sets
        /// survive. Own ids {1,2,3} with input {2,3,4} give {2,3}, while a global-read holder gets
        /// {2,3,4}.
        /// </summary>
        public T IntersectWith(IEnumerable<int> databaseIds)
        {
            var newVal = new T
            {
                PointRolePermissions = PointRolePermissions,
                DatabaseIds = new HashSet<int>(
                    HasGlobalReadAccess
                    ? databaseIds
                    : DatabaseIds.Intersect(databaseIds))
            };

            return newVal;
        }

        /// <summary>
        /// Sets only the GlobalRead flag; the id set is whatever the derived constructor creates.
        /// </summary>
        public static T GetGlobalReadPermissions()
        {
            var newVal = new T { PointRolePermissions = PointRBSBasePermissionsEnum.GlobalRead };

            return newVal;
        }

        /// <summary>
        /// Global read alone is enough; otherwise at least one id must be present, and a null set
        /// counts as none.
        /// </summary>
        public virtual bool HasAnyPermission =>
            HasGlobalReadAccess || (DatabaseIds != null && DatabaseIds.Any());

        public bool CanAccessObject(int databaseId)
        {
            if (HasGlobalReadAccess)
            {
                return true;
            }

            // Comparing with true turns a null set into false instead of an exception.
            return DatabaseIds?.Contains(databaseId) == true;
        }

        /// <summary>
        /// Converts the DataBaseIds into Data Table
        /// </summary>
        public virtual DataTable CopyToTable()
        {
            // Rejects callers with neither global read nor any id before any table is built.
            if (!HasAnyPermission)
            {
                throw new CurrentUserWithInsufficientPermissionsException();
            }

            // This will only be empty bag, this is alway used in case like below:
            // @"INNER JOIN @UserPermission on Items.WebId = @UserPermission.ID;"
            // and as we can not pass null tables as args
            if (DatabaseIds == null || !DatabaseIds.Any())
            {
                // Only global-read holders reach this point, because an empty set without global
                // read was already rejected above; the resulting table has no rows.
                return DataSetLinqOperators.CopyToTable(new List<FilterIDsType>());
            }

            // Builds one FilterIDsType row for each id in the set.
            return DataSetLinqOperators.CopyToTable(DatabaseIds.Select(x => new FilterIDsType(x)));
        }
    }
}

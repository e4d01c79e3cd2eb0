/*
 * Keeps a value only when it converts to an int found in the role id set given at construction,
 * and treats conversion or lookup failures as logged non-matches.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Filters.AdvancedFilterTypes.SecurityFilter
{
    public class RoleBasedSecurityFilter : IAdvancedFilterType
    {
        private readonly HashSet<int> _ids;
        public RoleBasedSecurityFilter(HashSet<int> ids)
        {
            this._ids = ids;
        }

        public AdvancedFilteringTypeEnum Type => AdvancedFilteringTypeEnum.SecurityRoles;
        /// <summary>
        /// Returns false, whereas the site filters in this namespace return true.
        /// </summary>
        public bool IsUnionFilter => false;
        public bool FilterSelection<T>(T value)
        {
            try
            {
                // A null reference value converts to 0 and is then looked up like any id; "abc" or
                // 3000000000L throw here and end in the catch.
                int id = Convert.ToInt32(value);
                return _ids.Contains(id);
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error while applying security roles filtering", true);
            }

            // Reached only after a logged exception, so every failure counts as not matching.
            return false;
        }
    }
}

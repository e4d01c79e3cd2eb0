/*
 * Summarizes one principal's access: identity, permission titles, the ways the access was given,
 * and user status flags.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class UserAccessInfo
    {
        public int PrincipalId { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Both sets start null and must be assigned before adding to them. Duplicate strings
        /// collapse into one, and matching is case-sensitive with the default comparer.
        /// </summary>
        public HashSet<string> PermissionTitle { get; set; }
        public HashSet<string> GivenThrough { get; set; }
        public bool IsExternalUser { get; set; }
        public bool IsDeleted { get; set; }
        public bool? SignInEnabled { get; set; }
        public bool? HasPermissionsOnChildObjects { get; set; }
    }
}

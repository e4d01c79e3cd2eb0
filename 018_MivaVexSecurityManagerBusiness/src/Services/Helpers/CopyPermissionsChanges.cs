/*
 * Holds one site's set of permission changes as plain settable properties, with every list
 * starting empty rather than null so callers can add items without creating the list first.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;

namespace MivaVex.SecurityManager.Business.Services.Helpers
{
    public class CopyPermissionsChanges
    {
        public int SiteId { get; set; }
        public bool RemoveSourceUserSiteAdmin { get; set; }
        /// <summary>
        /// Starts as null, since a nullable int has no value until it is set.
        /// </summary>
        public int? UserAddedAsPrimaryAdmin { get; set; }
        public List<UpdateRoleAssignmentsDTO> RoleAssignmentsAdded { get; set; } = new List<UpdateRoleAssignmentsDTO>();
        public List<UpdateRoleAssignmentsDTO> RoleAssignmentsToRemove { get; set; } = new List<UpdateRoleAssignmentsDTO>();
        public List<int> UsersToAddAsSiteAdmins { get; set; } = new List<int>();
        public List<GroupNameMembershipDTO> SpGroupToAddUsers { get; set; } = new List<GroupNameMembershipDTO>();
        public List<string> SpGroupToRemoveSourceUser { get; set; } = new List<string>();
        public bool IsUnifiedSiteGroup { get; set; }
    }
}

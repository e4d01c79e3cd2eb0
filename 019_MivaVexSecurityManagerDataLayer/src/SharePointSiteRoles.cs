/*
 * Entity for a role definition on a connected site, identified by SPID. It holds a title, a
 * description, a 64-bit base permissions value, a deleted flag and the assignments that use it.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class SharePointSiteRoles
    {
        public SharePointSiteRoles()
        {
            this.SharePointSiteRoleAssignments = new HashSet<SharePointSiteRoleAssignment>();
        }

        public int ConnectedSiteID { get; set; }
        public int SPID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public long BasePermissionsID { get; set; }
        public bool IsDeleted { get; set; }
    
        public virtual ICollection<SharePointSiteRoleAssignment> SharePointSiteRoleAssignments { get; set; }
    }
}

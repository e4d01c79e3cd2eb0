/*
 * Entity assigning a site role, identified by RoleSPID, to a principal on one SharePoint object in
 * a connected site.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class SharePointSiteRoleAssignment
    {
        public int ConnectedSiteID { get; set; }
        public int SharePointObjectID { get; set; }
        public int PrincipalID { get; set; }
        public int RoleSPID { get; set; }
    
        public virtual SharePointSiteObject SharePointSiteObject { get; set; }
        public virtual SharePointSiteRoles SharePointSiteRole { get; set; }
        public virtual Principal Principal { get; set; }
    }
}

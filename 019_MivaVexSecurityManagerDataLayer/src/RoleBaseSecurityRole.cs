/*
 * Entity pairing a principal with a connected site collection under a short-valued role-based
 * security type, with navigation properties to both.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class RoleBaseSecurityRole
    {
        public int PrincipalID { get; set; }
        public int ConnectedSiteID { get; set; }
        public short RoleBaseSecurityType { get; set; }
    
        public virtual Principal Principal { get; set; }
        public virtual ConnectedSiteCollection ConnectedSiteCollection { get; set; }
    }
}

/*
 * Entity pairing a principal with a connected site collection under an integer admin type code.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class SharePointSiteAdministrator
    {
        public int ConnectedSiteID { get; set; }
        public int PrincipalID { get; set; }
        public int AdminType { get; set; }
        public virtual Principal Principal { get; set; }
        public virtual ConnectedSiteCollection ConnectedSiteCollection { get; set; }
    }
}

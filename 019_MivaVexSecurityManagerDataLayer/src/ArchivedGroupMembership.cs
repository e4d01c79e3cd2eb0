/*
 * Stores a user's membership of a group for one connected site collection, by group, user and site
 * ids; both Principal and Group are Principal rows.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class ArchivedGroupMembership
    {
        public int GroupID { get; set; }
        public int UserID { get; set; }
        public int SiteID { get; set; }

        public virtual ConnectedSiteCollection ConnectedSiteCollection { get; set; }
        public virtual Principal Principal { get; set; }
        public virtual Principal Group { get; set; }
    }
}

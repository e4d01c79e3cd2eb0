/*
 * Holds the group, user and site integer ids of one archived membership.
 */
namespace MivaVex.SecurityManager.Base.DTO
{
    public class ArchivedGroupMembershipDTO
    {
        public int GroupID { get; set; }
        public int UserID { get; set; }
        public int SiteID { get; set; }
    }
}

/*
 * Two small site rows: one names a member of a site, the other gives a site's member count.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    public class SiteMember
    {
        public int SiteId { get; set; }
        public string MemberName {get;set;}
    }

    public class SiteMemberCount
    {
        public int SiteId { get; set; }
        public int MemberCount { get; set; }
    }
}

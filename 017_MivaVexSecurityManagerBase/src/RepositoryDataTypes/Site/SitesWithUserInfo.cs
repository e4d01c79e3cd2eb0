/*
 * Pairs a site's ID, URL, name, type and state with a principal ID.
 */
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    public class SitesWithUserInfo
    {
        public int SiteId { get; set; }
        public string URL { get; set; }
        public string SiteName { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public SiteStateEnum SiteState { get; set; }
        public int PrincipalId { get; set; }

    }
}

using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// A principal holding a role (owner, full control) on a site.
    /// </summary>
    public class PrincipalOnSiteInfo : PrincipalInfo
    {
        public int SiteCollectionID { get; set; }
    }
}

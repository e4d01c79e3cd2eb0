/*
 * Link row pairing a policy ID with a site ID.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies
{
    public class PolicySiteEntry
    {
        public int PolicyId { get; set; }
        public int SiteId { get; set; }
    }
}

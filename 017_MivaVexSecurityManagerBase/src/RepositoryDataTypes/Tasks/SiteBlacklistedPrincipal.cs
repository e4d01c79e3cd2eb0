/*
 * Marks one principal as blacklisted on one site, by their IDs.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class SiteBlacklistedPrincipal
    {
        public int SiteId { get; set; }

        public int PrincipalId { get; set; }
    }
}

/*
 * Extends SiteInfo with a nullable permission-review policy ID and whether that policy is enabled.
 */
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class PermissionReviewSitePolicyDTO : SiteInfo
    {
        public int? PolicyId { get; set; }
        public bool PolicyIsEnabled { get; set; }
    }
}

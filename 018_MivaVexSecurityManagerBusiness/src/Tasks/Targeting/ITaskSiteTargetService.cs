/*
 * Returns the site IDs chosen for permissions reviews or for the inactive category; isPreview
 * defaults to false, and the first method is marked Obsolete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Tasks.Targeting
{
    public interface ITaskSiteTargetService
    {
        [System.Obsolete("This method should only be used in the Upgrade code for v18.")]
        Task<IEnumerable<int>> GetSiteIdsForPermissionsReview(int tenantId);

        Task<IEnumerable<int>> GetSiteIdsForInactiveCategory(int tenantId, bool isPreview = false);
    }
}

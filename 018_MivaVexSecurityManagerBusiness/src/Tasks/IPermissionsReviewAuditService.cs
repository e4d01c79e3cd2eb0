/*
 * Reports a site's permission changes since its last review, asynchronously. One overload
 * identifies the site by ID and takes a security context; the other takes unified group data and
 * site info, and has no security-context parameter.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;

namespace MivaVex.SecurityManager.Business.Tasks
{
    public interface IPermissionsReviewAuditService
    {
        Task<PermissionsChangesDetectionDTO> GetSiteChangesSinceLastReview(int tenantId, int siteId, int permissionsReviewId, IPointSecurityContext pointSecurityContext);

        Task<PermissionsChangesDetectionDTO> GetSiteChangesSinceLastReview(int tenantId, int permissionsReviewId, UnifiedGroupData groupData,
            SiteInfo siteInfo);
    }
}

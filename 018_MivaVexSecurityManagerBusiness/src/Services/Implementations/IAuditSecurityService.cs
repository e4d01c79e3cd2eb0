/*
 * Declares audit lookups for a tenant: site and group details fetched by ids, and checks of access
 * to a site or group identified by Guid under a given IPointSecurityContext.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public interface IAuditSecurityService
    {
        /// <summary>
        /// The parameter order differs from GetGroupDetails: here the context comes before the ids.
        /// </summary>
        Task<IEnumerable<SiteInfo>> GetSiteDetails(int tenantId, IPointSecurityContext pointSecurityContext, IEnumerable<int> siteIds);
        Task<IEnumerable<UnifiedGroupData>> GetGroupDetails(int tenantId, IEnumerable<int> groupIds, IPointSecurityContext pointSecurityContext);

        Task<bool> DoesUserHaveAccessToSiteAsync(int tenantId, System.Guid siteGuid, IPointSecurityContext pointSecurityContext);
        Task<bool> DoesUserHaveAccessToGroupAsync(int tenantId, System.Guid groupObjectId, IPointSecurityContext pointSecurityContext);
    }
}

/*
 * Returns loading-state records for a tenant's sites and for its groups; each call is scoped by
 * tenant ID and a security context and is awaited as a Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Business.LoadingStateService
{
    public interface ILoadingStateService
    {
        Task<IEnumerable<SiteLoadingStateInfo>> GetSiteLoadingStates(int tenantId, IPointSecurityContext pointSecurityContext);

        Task<IEnumerable<GroupLoadingStateInfo>> GetGroupLoadingStates(int tenantId, IPointSecurityContext pointSecurityContext);
    }
}

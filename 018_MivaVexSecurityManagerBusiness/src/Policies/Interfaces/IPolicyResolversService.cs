/*
 * Contract that yields resolver user ids for a policy violation from a tenant's policy options and
 * candidate user ids, plus a per-tenant admin id lookup.
 */
using MivaVex.SecurityManager.Base.Policies;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Policies.Interfaces
{
    public interface IPolicyResolversService
    {
        Task<IEnumerable<int>> GetPolicyViolationResolversIdsFromOptions(int tenantId, PolicyOptions policyOptions,
            IEnumerable<int> userIds);

        Task<IEnumerable<int>> GetPointAdmins(int tenantId);
    }
}

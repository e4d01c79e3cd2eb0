/*
 * Contract that loads the details DTO for one policy violation task in a tenant, given the
 * caller's security context.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Policies;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Business.Policies.Interfaces
{
    public interface IPolicyViolationService
    {
        Task<PolicyViolationInfoDTO> GetPolicyViolationTaskDetails(int tenantId, int policyViolationId,
            IPointSecurityContext pointSecurityContext);
    }
}

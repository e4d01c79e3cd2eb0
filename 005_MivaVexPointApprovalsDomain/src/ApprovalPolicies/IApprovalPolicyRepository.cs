/*
 * Persistence contract for policies: fetch by id, add, update, remove, and find a tenant's
 * auto-approve policy. NextId and NextStageId hand out ids before an object is stored, and
 * ApprovalPolicyIdentityService wraps them.
 */
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Domain.Tenants;

namespace MivaVex.Point.Approvals.Domain.ApprovalPolicies
{

    public interface IApprovalPolicyRepository
    {
        ApprovalPolicyId NextId();
        ApprovalStageDefinitionId NextStageId();
        Task<ApprovalPolicy> GetById(ApprovalPolicyId id);
        void Add(ApprovalPolicy policy);
        void Update(ApprovalPolicy policy);
        Task RemoveById(ApprovalPolicyId id);
        Task<ApprovalPolicy> GetAutoApproveApprovalPolicy(TenantId tenantId);
    }

    public interface IApprovalPolicyIdentityService
    {
        ApprovalPolicyId NextPolicyId();
        ApprovalStageDefinitionId NextStageDefinitionId();
    }
}

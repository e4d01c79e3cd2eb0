/*
 * Builds an IPolicyManager either from tenant info, a policy type and its options, or from a
 * tenant id and an existing violation.
 */
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;

namespace MivaVex.SecurityManager.Business.Policies.Interfaces
{
    public interface IPolicyManagerFactory
    {
        IPolicyManager CreatePolicyManager(TenantInfo tenantInfo, PolicyTypeEnum policyType, PolicyOptions policyOptions);
        IPolicyManager CreatePolicyManager(int tenantId, PolicyViolationInfo policyViolation);
    }
}

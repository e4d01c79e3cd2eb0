/*
 * Records a newly provisioned resource for a tenant, tagged with its type, the policy ids attached
 * to it and an optional permissions-review policy id.
 */
namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using MivaVex.SecurityManager.Base.Enums.Provisioning;

    public interface ICrawlProvisioningResourceCacheRepository
    {
        Task InsertNewlyProvisionedResource(int tenantId, Guid resourceId, ProvisionedResourceTypeEnum resourceType, IEnumerable<int> policyIds,
          int? permissionsReviewPolicyId);
    }
}

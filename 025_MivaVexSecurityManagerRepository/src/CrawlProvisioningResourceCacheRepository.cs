/*
 * Saves one newly provisioned resource for a tenant as a row in the provisioned-resources cache,
 * using a new database context for each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums.Provisioning;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Repository
{
    public class CrawlProvisioningResourceCacheRepository : ICrawlProvisioningResourceCacheRepository
    {
        public async Task InsertNewlyProvisionedResource(int tenantId, Guid resourceId, ProvisionedResourceTypeEnum resourceType, IEnumerable<int> policyIds, int? permissionsReviewPolicyId)
        {
            // Policy ids are stored as one comma-separated string, so [3, 7] becomes "3,7"; a null
            // or empty sequence stores null rather than an empty string.
            var policies = policyIds != null && policyIds.Any() ? string.Join(",", policyIds) : null;
            
            using (var context = new SSMEntities())
            {
                context.ProvisionedResourcesCaches.Add(new ProvisionedResourcesCache()
                {
                    TenantId = tenantId,
                    ResourceId = resourceId,
                    ResourceType = Convert.ToInt32(resourceType),
                    PolicyIds = policies,
                    PermissionsReviewId = permissionsReviewPolicyId
                });

                // Nothing is written until this call completes.
                await context.SaveChangesAsync();
            }
        }
    }
}

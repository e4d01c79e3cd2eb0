/*
 * Records a newly provisioned resource and the policies to apply to it. It converts the
 * provisioning event's resource type into the repository's provisioned-resource type, then passes
 * the tenant, resource id, policy ids and optional permissions review policy to the crawl
 * provisioning cache repository. Only Microsoft Team has a mapping, so any other type throws
 * before the repository is reached.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Enums.Provisioning;

namespace MivaVex.Point.Provisioning.Infrastructure.Clients
{
    internal class CrawlClient : ICrawlClient
    {
        private readonly ICrawlProvisioningResourceCacheRepository _crawlProvisioningResourceRepository;

        public CrawlClient(ICrawlProvisioningResourceCacheRepository crawlProvisioningResourceRepository)
        {
            _crawlProvisioningResourceRepository = crawlProvisioningResourceRepository;
        }

        /// <summary>
        /// The repository insert is awaited, so its failures reach the caller. A null
        /// permissionsReviewPolicyId is passed through unchanged.
        /// </summary>
        public async Task ApplyPoliciesToNewResource(int tenantId, Guid resourceId, ResourceProvisionTypeEnum resourceType, IEnumerable<int> policyIds, int? permissionsReviewPolicyId)
        {
            await _crawlProvisioningResourceRepository.InsertNewlyProvisionedResource(tenantId, resourceId, getPointProvisionType(resourceType), policyIds, permissionsReviewPolicyId);
        }

        private ProvisionedResourceTypeEnum getPointProvisionType(ResourceProvisionTypeEnum eventProvisionType)
        {
            switch (eventProvisionType)
            {
                case ResourceProvisionTypeEnum.MicrosoftTeam:
                    return ProvisionedResourceTypeEnum.MicrosoftTeam;
                // Any provision type without a case here throws NotSupportedException, naming the
                // unmatched enum value.
                default:
                    throw new NotSupportedException("Matching provision type not implemented for enum: " + eventProvisionType);
            }
        }
    }
}

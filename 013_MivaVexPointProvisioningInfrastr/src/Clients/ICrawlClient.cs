/*
 * Contract for applying policies, and optionally a permissions review policy, to a newly
 * provisioned resource identified by tenant, GUID and type.
 */
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.Point.Provisioning.Infrastructure.Clients
{
    public interface ICrawlClient
    {     
        Task ApplyPoliciesToNewResource(int tenantId, Guid resourceId, ResourceProvisionTypeEnum resourceType, IEnumerable<int> policyIds, int? permissionsReviewPolicyId);
    }
}

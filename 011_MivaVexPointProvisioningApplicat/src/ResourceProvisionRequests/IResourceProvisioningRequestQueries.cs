/*
 * Read-side queries over provision requests. They cover details by request id, a list and a count
 * per tenant, and two checks for active requests: one by template id and one by tenant and mail
 * nickname.
 */
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetAllProvisioningRequests;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.Point.Provisioning.Application.ResourceProvisionRequests
{
    public interface IResourceProvisioningRequestQueries
    {
        Task<ResourceProvisionRequestDetailsDto> GetProvisionRequestDetails(int requestId);
        Task<bool> HasActiveProvisioningRequests(int templateId);
        Task<IEnumerable<ProvisioningRequestDto>> GetProvisioningRequests(int tenantId);
        /// <summary>
        /// Type and state are optional filters that default to null.
        /// </summary>
        Task<int> GetProvisioningRequestsCount(int tenantId, ResourceProvisionTypeEnum? resourceType = null, ResourceProvisionStateEnum? state = null);
        Task<bool> HasActiveTeamRequestWithMailNickname(int tenantId,string mailNickname);
    }
}

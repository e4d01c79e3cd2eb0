/*
 * Builds the details response for one approval request. It first queries the approvals module for
 * the request as seen by the given user, then chooses a path by the request's item type. Only
 * provisioning items are handled: their item id is used to query the provisioning module, and the
 * two results are combined into the provisioning response. Any other item type raises
 * NotSupportedException.
 */
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestDetails;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails;
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Domain.ValueObjects;

namespace MivaVex.SecurityManager.Application.Approvals.ApprovalRequestDetails
{
    public class GetApprovalRequestDetailsResponseAdapter
    {
        private readonly IApprovalsModule _approvalsModule;
        private readonly IProvisioningModule _provisioningModule;

        public GetApprovalRequestDetailsResponseAdapter(
            IApprovalsModule approvalsModule,
            IProvisioningModule provisioningModule)
        {
            _approvalsModule = approvalsModule;
            _provisioningModule = provisioningModule;
        }

        public async Task<ApprovalRequestDetailsResponseDto> GetApprovalRequestDetails(int requestId, int userId)
        {
            var approvalRequestDetails = await _approvalsModule.ExecuteQuery(
                new GetApprovalRequestDetailsQuery(requestId, userId));

            // The item type is compared with the Type of the provisioning approvable item value;
            // no other item type has a branch.
            if (approvalRequestDetails.RequestItemType == ProvisionResourceApprovableItemType.Value.Type)
            {
                return await getProvisioningApprovalRequestDetails(approvalRequestDetails);
            }

            throw new System.NotSupportedException();
        }

        private async Task<ProvisioningApprovalRequestDetailsDto> getProvisioningApprovalRequestDetails(
            ApprovalRequestDetailsDto approvalRequestDetails)
        {
            // This second query can only start after the first one completes, because it needs
            // RequestItemId from the approval details.
            var provisioningDetails = await _provisioningModule.ExecuteQuery(
                new GetResourceProvisionRequestDetailsQuery(approvalRequestDetails.RequestItemId.Value));

            return new ProvisioningApprovalRequestDetailsDto()
            {
                ProvisioningDetails = provisioningDetails,
                ApprovalRequestDetails = approvalRequestDetails
            };
        }
    }
}

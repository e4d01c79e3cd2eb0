/*
 * Read-side contract for approval requests: lists per user or per tenant item type, details found
 * by request id or by item type plus identifier, and the responses to one request.
 */
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestsForItemType;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestsForUser;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestDetails;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestResponses;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests
{
    public interface IApprovalRequestQueries
    {
        /// <summary>
        /// When type is left out, All is used, covering both received and sent requests.
        /// </summary>
        Task<IEnumerable<ApprovalRequestsDto>> GetApprovalRequests(int userId, ApprovalRequestsTypeEnum type = ApprovalRequestsTypeEnum.All);
        Task<ApprovalRequestDetailsDto> GetDetails(int approvalRequestId, int userId);
        Task<ApprovalRequestDetailsDto> GetDetails(string type, object itemIdentifier, int userId);
        Task<List<ApprovalRequestResponseDto>> GetApprovalRequestResponses(object requestId);
        Task<IEnumerable<ApprovalRequestDto>> GetApprovalRequestsForItemType(int tenantId, string itemType);
    }
}

/*
 * Response shapes for approval request details. The abstract base carries the generic approval
 * data, and KnownType lets DataContract serialization recognise the provisioning subtype, which
 * adds the provisioning request details.
 */
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestDetails;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.GetResourceProvisionRequestDetails;
using System.Runtime.Serialization;

namespace MivaVex.SecurityManager.Application.Approvals.ApprovalRequestDetails
{
    [KnownType(typeof(ProvisioningApprovalRequestDetailsDto))]
    public abstract class ApprovalRequestDetailsResponseDto
    {
        public ApprovalRequestDetailsDto ApprovalRequestDetails { get; set; }
    }

    public class ProvisioningApprovalRequestDetailsDto : ApprovalRequestDetailsResponseDto
    {
        public ResourceProvisionRequestDetailsDto ProvisioningDetails { get; set; }
    }
}

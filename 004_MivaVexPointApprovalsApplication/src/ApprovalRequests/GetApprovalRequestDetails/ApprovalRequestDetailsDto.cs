/*
 * Shapes the read model returned for one approval request: header fields, the requester, the
 * overall status and a list of stages. Each stage carries its resolution details, status and
 * approvers. Approvers and the requester share UserInfoDto's fields through empty subclasses.
 */
using System;
using System.Collections.Generic;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestDetails
{
    public class ApprovalRequestDetailsDto
    {
        public string RequestName { get; set; }
        public int RequestId { get; set; }
        public RequesterDto Requester { get; set; }
        public DateTime RequestedOn { get; set; }
        public string RequestItemType { get; set; }
        public int? RequestItemId { get; set; }
        public ApprovalRequestStatusEnum Status { get; set; }
        public List<ApprovalRequestStageDto> Stages { get; set; }
    }

    public class ApprovalRequestStageDto
    {
        public int StageId { get; set; }
        /// <summary>
        /// Nullable, so a stage can be returned with no resolver and no resolution time set.
        /// </summary>
        public int? ResolvedBy { get; set; }
        public DateTime? ResolvedOn { get; set; }
        public string Comment { get; set; }
        public ApprovalProcessStageStatusEnum Status { get; set; }
        public List<ApproverDto> Approvers { get; set; }
    }

    public class UserInfoDto
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public Guid? AadId { get; set; }
    }

    public class ApproverDto : UserInfoDto
    {

    }

    public class RequesterDto : UserInfoDto
    {

    }
}

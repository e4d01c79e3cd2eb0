/*
 * Asks for the details of the approval request tied to an item, named by a type string and an
 * identifier of any type, on behalf of a user id. Its handler sits in the
 * GetApprovalRequestDetailsForItem namespace.
 */
using System;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Application.SeedWork.Queries;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestDetails
{
    public class GetApprovalRequestDetailsForItemQuery : IApprovalsQuery<ApprovalRequestDetailsDto>
    {
        public string Type { get; }
        public object Identifier { get; }
        public int UserId { get; }

        public GetApprovalRequestDetailsForItemQuery(
            string type,
            object identifier,
            int userId)
        {
            Type = type;
            Identifier = identifier;
            UserId = userId;
        }
    }
}

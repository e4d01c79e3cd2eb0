/*
 * Read-only view of one stage in an approval process: its id, name and status, whether it has
 * finished, and the approver responses collected for it.
 */
using System.Collections.Generic;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;

namespace MivaVex.Point.Approvals.Domain.ApprovalRequests
{
    public interface IApprovalProcessStage
    {
        ApprovalProcessStageId Id { get; }
        string Name { get; }
        ApprovalProcessStageStatusEnum Status { get; }
        bool IsFinished { get; }
        IReadOnlyCollection<ApproverResponse> Responses { get; }
    }
}

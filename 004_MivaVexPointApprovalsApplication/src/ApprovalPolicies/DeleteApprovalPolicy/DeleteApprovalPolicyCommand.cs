/*
 * Describes a request to delete one approval policy by its integer id, as an approvals command
 * that returns no value.
 */
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Approvals.Application.Configuration;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.DeleteApprovalPolicy
{
    public class DeleteApprovalPolicyCommand : CommandBase, IApprovalsCommand
    {
        public int PolicyId { get; set; }

        public DeleteApprovalPolicyCommand(int policyId)
        {
            ConcurrencyErrorsSupportedRetries = 2;
            PolicyId = policyId;
        }
    }
}

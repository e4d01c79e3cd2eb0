/*
 * Handles the delete command by wrapping the integer id in an ApprovalPolicyId and asking the
 * policy repository to remove that policy, then returns MediatR's Unit because the command has no
 * result.
 */
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Approvals.Domain.ApprovalPolicies;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Exceptions;

namespace MivaVex.Point.Approvals.Application.ApprovalPolicies.DeleteApprovalPolicy
{
    public class DeleteApprovalPolicyHandler : ICommandHandler<DeleteApprovalPolicyCommand>
    {
        private readonly IApprovalPolicyRepository _approvalPolicyRepository;

        public DeleteApprovalPolicyHandler(
            IApprovalPolicyRepository approvalPolicyRepository)
        {
            _approvalPolicyRepository = approvalPolicyRepository;
        }

        public async Task<Unit> Handle(DeleteApprovalPolicyCommand request, CancellationToken cancellationToken)
        {
            // The policy is not looked up first, so what happens for an id with no stored policy
            // is up to RemoveById.
            await _approvalPolicyRepository.RemoveById(ApprovalPolicyId.Of(request.PolicyId));

            return Unit.Value;
        }
    }
}

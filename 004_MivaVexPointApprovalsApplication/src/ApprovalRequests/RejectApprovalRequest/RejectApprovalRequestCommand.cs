/*
 * Rejects one stage of an approval request on behalf of an approver. The validator refuses zero
 * ids. The handler loads the request aggregate by id and throws ResourceMissingException if it is
 * absent. It then lets ApprovalRequest.Reject apply the stage, approver and comment, and passes
 * the changed aggregate to the repository's Update.
 */
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MediatR;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.RejectApprovalRequest
{
    public class RejectApprovalRequestCommand : CommandBase, IApprovalsCommand
    {
        public int RequestId { get; }

        public int StageId { get; }

        public int ApproverId { get; }

        public string Comment { get; }

        public RejectApprovalRequestCommand(int requestId, int stageId, int approverId, string comment)
        {
            // Sets the base-class retry count for concurrency errors to 2 for this command.
            ConcurrencyErrorsSupportedRetries = 2;
            
            RequestId = requestId;
            ApproverId = approverId;
            StageId = stageId;
            Comment = comment;
        }
    }

    internal class RejectRequestCommandHandler : ICommandHandler<RejectApprovalRequestCommand>
    {
        private readonly IApprovalRequestRepository _approvalRequestRepository;
        
        public RejectRequestCommandHandler(IApprovalRequestRepository approvalRequestRepository)
        {
            _approvalRequestRepository = approvalRequestRepository;
        }

        public async Task<Unit> Handle(RejectApprovalRequestCommand request, CancellationToken cancellationToken)
        {
            var approvalRequest = await _approvalRequestRepository.GetById(ApprovalRequestId.Of(request.RequestId));
            if (approvalRequest == null)
            {
                throw new ResourceMissingException(nameof(ApprovalRequest), request.RequestId);
            }
            
            // The handler itself checks only that the request exists; any rules about the stage or
            // the approver are left to Reject.
            approvalRequest.Reject(ApprovalProcessStageId.Of(request.StageId), ApproverId.Of(request.ApproverId), request.Comment);

            // Update receives the same instance that Reject just changed; the handler returns Unit
            // and no data of its own.
            _approvalRequestRepository.Update(approvalRequest);
            
            return Unit.Value;
        }
    }

    internal class RejectApprovalRequestCommandValidator : AbstractValidator<RejectApprovalRequestCommand>
    {
        public RejectApprovalRequestCommandValidator()
        {
            // NotEqual(default(int)) refuses only 0, so negative ids pass; Comment has no rule and
            // may be null or empty.
            RuleFor(x => x.RequestId).NotEqual(default(int)).WithMessage("Must provide a request id");
            RuleFor(x => x.StageId).NotEqual(default(int)).WithMessage("Must provide a stage id");
            RuleFor(x => x.ApproverId).NotEqual(default(int)).WithMessage("Must provide a approver id");
        }
    }
}

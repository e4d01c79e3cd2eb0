/*
 * Defines the command that records one approver's approval of one stage of an approval request,
 * together with its handler and validator. The validator rejects any of the three ids when it is
 * zero. The handler loads the request aggregate by id and throws ResourceMissingException if none
 * is found. Otherwise it asks the aggregate to apply the approval and passes the aggregate to the
 * repository's Update.
 */
using System.Threading.Tasks;
using FluentValidation;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.ApproveApprovalRequest
{
    public class ApproveApprovalRequestCommand : CommandBase, IApprovalsCommand
    {
        public int RequestId { get; }
        public int StageId { get; }
        public int ApproverId { get; }
        public string Comment { get; }

        public ApproveApprovalRequestCommand(
            int requestId,
            int stageId,
            int approverId,
            string comment)
        {
            // Set in the constructor, so every instance carries the same concurrency retry
            // allowance of 2.
            this.ConcurrencyErrorsSupportedRetries = 2;
            RequestId = requestId;
            ApproverId = approverId;
            StageId = stageId;
            Comment = comment;
        }
    }

    internal class ApproveApprovalRequestCommandHandler : ICommandHandler<ApproveApprovalRequestCommand>
    {
        private readonly IApprovalRequestRepository _approvalRequestRepository;

        public ApproveApprovalRequestCommandHandler(IApprovalRequestRepository approvalRequestRepository)
        {
            _approvalRequestRepository = approvalRequestRepository;
        }

        public async Task<Unit> Handle(ApproveApprovalRequestCommand request, System.Threading.CancellationToken cancellationToken)
        {
            var approvalRequest = await _approvalRequestRepository.GetById(ApprovalRequestId.Of(request.RequestId));
            if (approvalRequest == null)
            {
                throw new ResourceMissingException("ApprovalRequest", request.RequestId);
            }
            
            // Any check that this stage and approver belong to the request is left to the
            // aggregate's Approve; the handler checks nothing itself.
            approvalRequest.Approve(ApprovalProcessStageId.Of(request.StageId), 
                ApproverId.Of(request.ApproverId), request.Comment);

            // The handler never saves; its work ends once the changed aggregate is passed to
            // Update.
            _approvalRequestRepository.Update(approvalRequest);

            return Unit.Value;
        }
    }

    internal class ApproveApprovalRequestCommandValidator : AbstractValidator<ApproveApprovalRequestCommand>
    {
        public ApproveApprovalRequestCommandValidator()
        {
            // Zero is treated as the missing value; negative ids pass these rules.
            RuleFor(x => x.RequestId).NotEqual(0).WithMessage("Must provide a request id");
            RuleFor(x => x.StageId).NotEqual(0).WithMessage("Must provide a stage id");
            RuleFor(x => x.ApproverId).NotEqual(0).WithMessage("Must provide a approver id");           
        }
    }
}

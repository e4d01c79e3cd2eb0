/*
 * Defines the command by which a requester cancels an approval request, along with its handler and
 * validator. The validator rejects a zero request id or a zero requester id. The handler loads the
 * aggregate and throws ResourceMissingException when it is absent. Otherwise it calls
 * CancelApprovalRequest with the requester id and passes the aggregate to Update.
 */
using System.Threading.Tasks;
using FluentValidation;
using MediatR;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.CancelApprovalRequest
{
    public class CancelApprovalRequestCommand : CommandBase, IApprovalsCommand
    {
        public int RequestId { get; }
        public int RequesterId { get; }

        public CancelApprovalRequestCommand(int requestId, int requesterId)
        {
            // The same retry allowance of 2 as the approve command.
            this.ConcurrencyErrorsSupportedRetries = 2;
            RequestId = requestId;
            RequesterId = requesterId;
        }
    }

    internal class CancelApprovalRequestCommandHandler : ICommandHandler<CancelApprovalRequestCommand>
    {
        private readonly IApprovalRequestRepository _approvalRequestRepository;

        public CancelApprovalRequestCommandHandler(IApprovalRequestRepository approvalRequestRepository)
        {
            _approvalRequestRepository = approvalRequestRepository;
        }

        public async Task<Unit> Handle(CancelApprovalRequestCommand request, System.Threading.CancellationToken cancellationToken)
        {
            var approvalRequest = await _approvalRequestRepository.GetById(ApprovalRequestId.Of(request.RequestId));
            if (approvalRequest == null)
            {
                throw new ResourceMissingException("ApprovalRequest", request.RequestId);
            }

            // Only the requester id is passed on, so any rule about who may cancel lives in
            // CancelApprovalRequest, not here.
            approvalRequest.CancelApprovalRequest(RequesterId.Of(request.RequesterId));

            _approvalRequestRepository.Update(approvalRequest);

            return Unit.Value;
        }
    }

    /// <summary>
    /// This validator shares its class name with the approve command's validator; the different
    /// namespaces keep the two apart.
    /// </summary>
    internal class ApproveApprovalRequestCommandValidator : AbstractValidator<CancelApprovalRequestCommand>
    {
        public ApproveApprovalRequestCommandValidator()
        {
            RuleFor(x => x.RequestId).NotEqual(0).WithMessage("Must provide a request id");
            RuleFor(x => x.RequesterId).NotEqual(0).WithMessage("Must provide a requester id");
        }
    }
}

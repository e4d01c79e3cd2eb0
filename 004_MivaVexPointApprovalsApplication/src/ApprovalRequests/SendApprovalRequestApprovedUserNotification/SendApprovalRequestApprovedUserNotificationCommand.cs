/*
 * Turns an approved-request integration event into a user notification. The event handler wraps
 * the request id in a command and runs it through IApprovalsModule.ExecuteCommand. The command
 * handler reloads the request and fails with ResourceMissingException if it cannot be found. It
 * then asks IUserNotificationService to send the approved notice with the tenant, request id,
 * requester and approvable item. Only the id travels in the command, so the notice reflects the
 * request as it is when the command runs.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Approvals.Application.ApprovalRequests.ApproveApprovalRequest.Integration;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Application.Notifications;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MediatR;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.SendApprovalRequestApprovedUserNotification
{
    internal class SendApprovalRequestApprovedUserNotificationCommand : CommandBase, IApprovalsCommand
    {
        public int RequestId { get; private set; } 

        /// <summary>
        /// Json.NET deserializes the command through this constructor, which is the only way the
        /// private setter gets filled, via the requestId argument.
        /// </summary>
        [JsonConstructor]
        public SendApprovalRequestApprovedUserNotificationCommand(int requestId)
        {
            RequestId = requestId;
        }
    }

    internal class SendApprovalRequestApprovedUserNotificationCommandHandler : ICommandHandler<SendApprovalRequestApprovedUserNotificationCommand>
    {
        private readonly IApprovalRequestRepository _approvalRequestRepository;
        private readonly IUserNotificationService _userNotificationService;

        public SendApprovalRequestApprovedUserNotificationCommandHandler(
            IApprovalRequestRepository approvalRequestRepository,
            IUserNotificationService userNotificationService)
        {
            _approvalRequestRepository = approvalRequestRepository;
            _userNotificationService = userNotificationService;
        }

        public async Task<Unit> Handle(SendApprovalRequestApprovedUserNotificationCommand request, CancellationToken cancellationToken)
        {
            var approvalRequest = await _approvalRequestRepository.GetById(ApprovalRequestId.Of(request.RequestId));
            // A request id that no longer resolves stops the command with ResourceMissingException
            // before any notification is attempted.
            if (approvalRequest == null)
            {
                throw new ResourceMissingException(nameof(ApprovalRequest), request.RequestId);
            }

            // Tenant, id, requester and item all come from the reloaded aggregate, not from the
            // event that triggered the command.
            await _userNotificationService.SendRequestApprovedNotification(
                approvalRequest.TenantId, approvalRequest.Id, approvalRequest.RequesterId, approvalRequest.ApprovableItem);
            
            return Unit.Value;
        }
    }
    
    internal class SendNotificationOnApprovalRequestApprovedIntegrationEventHandler : IIntegrationEventHandler<ApprovalRequestApprovedIntegrationEvent>
    {
        private readonly IApprovalsModule _module;

        public SendNotificationOnApprovalRequestApprovedIntegrationEventHandler(IApprovalsModule module)
        {
            _module = module;
        }

        /// <summary>
        /// Returns the ExecuteCommand task unawaited, so a failure of the command surfaces to
        /// whatever awaits this handler.
        /// </summary>
        public Task Handle(ApprovalRequestApprovedIntegrationEvent @event)
        {
            return _module.ExecuteCommand(new SendApprovalRequestApprovedUserNotificationCommand(@event.RequestId));
        }
    }
}

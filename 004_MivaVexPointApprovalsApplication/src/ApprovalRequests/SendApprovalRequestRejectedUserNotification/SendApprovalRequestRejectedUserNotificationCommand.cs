/*
 * Turns a rejected-request integration event into a user notification. The event handler takes the
 * request id from ApprovalRequestRejectedIntegrationEvent and runs a command carrying it through
 * IApprovalsModule. The command handler reloads the request and throws ResourceMissingException if
 * it is absent. It then calls SendRequestRejectedNotification with the tenant, request id,
 * requester and approvable item. The item type and identifier on the event are not used here,
 * because the aggregate supplies them instead.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Approvals.Application.ApprovalRequests.RejectApprovalRequest.Integration;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Application.Notifications;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MediatR;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.SendApprovalRequestRejectedUserNotification
{
    internal class SendApprovalRequestRejectedUserNotificationCommand : CommandBase, IApprovalsCommand
    {
        public int RequestId { get; private set; }

        /// <summary>
        /// Json.NET deserializes the command through this constructor, so the private RequestId
        /// setter is filled from the requestId argument.
        /// </summary>
        [JsonConstructor]
        public SendApprovalRequestRejectedUserNotificationCommand(int requestId)
        {
            RequestId = requestId;
        }
    }

    internal class SendApprovalRequestRejectedUserNotificationCommandHandler : ICommandHandler<SendApprovalRequestRejectedUserNotificationCommand>
    {
        private readonly IApprovalRequestRepository _approvalRequestRepository;
        private readonly IUserNotificationService _userNotificationService;

        public SendApprovalRequestRejectedUserNotificationCommandHandler(
            IApprovalRequestRepository approvalRequestRepository,
            IUserNotificationService userNotificationService)
        {
            _approvalRequestRepository = approvalRequestRepository;
            _userNotificationService = userNotificationService;
        }

        public async Task<Unit> Handle(SendApprovalRequestRejectedUserNotificationCommand request, CancellationToken cancellationToken)
        {
            var approvalRequest = await _approvalRequestRepository.GetById(ApprovalRequestId.Of(request.RequestId));
            // A missing request ends the command with ResourceMissingException, so no notification
            // is sent for an id that cannot be loaded.
            if (approvalRequest == null)
            {
                throw new ResourceMissingException(nameof(ApprovalRequest), request.RequestId);
            }

            // All notification arguments are read from the reloaded aggregate rather than copied
            // from the event.
            await _userNotificationService.SendRequestRejectedNotification(
                approvalRequest.TenantId, approvalRequest.Id, approvalRequest.RequesterId, approvalRequest.ApprovableItem);
            
            return Unit.Value;
        }
    }
    
    internal class SendNotificationOnApprovalRequestRejectedIntegrationEventHandler : IIntegrationEventHandler<ApprovalRequestRejectedIntegrationEvent>
    {
        private readonly IApprovalsModule _module;

        public SendNotificationOnApprovalRequestRejectedIntegrationEventHandler(IApprovalsModule module)
        {
            _module = module;
        }

        /// <summary>
        /// Only the request id crosses from the event into the command; the ExecuteCommand task is
        /// returned unawaited, so its failure reaches the caller of this handler.
        /// </summary>
        public Task Handle(ApprovalRequestRejectedIntegrationEvent @event)
        {
            return _module.ExecuteCommand(new SendApprovalRequestRejectedUserNotificationCommand(@event.RequestId));
        }
    }
}

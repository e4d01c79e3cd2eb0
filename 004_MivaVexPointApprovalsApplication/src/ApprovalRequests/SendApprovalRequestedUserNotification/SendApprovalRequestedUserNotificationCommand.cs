/*
 * Notifies an approver when an ApprovalRequestedIntegrationEvent arrives. The event handler copies
 * the request, approver and stage ids into a command and runs it through IApprovalsModule. The
 * command handler reloads the request and throws ResourceMissingException if it is absent. It then
 * calls SendApprovalRequestedNotification with the tenant, request id, requester, the approver
 * taken from the command, and the approvable item. The approver comes from the event rather than
 * the aggregate, so each event leads to one notification call for that single approver.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.Commands;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;
using MivaVex.Point.Approvals.Application.ApprovalRequests.SubmitApprovalRequest.Integration;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Approvals.Application.Notifications;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MediatR;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.Point.Approvals.Application.ApprovalRequests.SendApprovalRequestedUserNotification
{
    internal class SendApprovalRequestedUserNotificationCommand : CommandBase, IApprovalsCommand
    {
        public int RequestId { get; private set; }

        public int ApproverId { get; private set; }

        public int StageId { get; private set; }

        /// <summary>
        /// Json.NET binds requestId, approverId and stageId to JSON properties by parameter name
        /// during deserialization, so renaming a parameter would stop that value from being
        /// restored.
        /// </summary>
        [JsonConstructor]
        public SendApprovalRequestedUserNotificationCommand(int requestId, int approverId, int stageId)
        {
            RequestId = requestId;
            ApproverId = approverId;
            StageId = stageId;
        }
    }

    internal class SendApprovalRequestedUserNotificationCommandHandler : ICommandHandler<SendApprovalRequestedUserNotificationCommand>
    {
        private readonly IApprovalRequestRepository _approvalRequestRepository;
        private readonly IUserNotificationService _userNotificationService;

        public SendApprovalRequestedUserNotificationCommandHandler(
            IApprovalRequestRepository approvalRequestRepository,
            IUserNotificationService userNotificationService)
        {
            _approvalRequestRepository = approvalRequestRepository;
            _userNotificationService = userNotificationService;
        }

        public async Task<Unit> Handle(SendApprovalRequestedUserNotificationCommand request, CancellationToken cancellationToken)
        {
            var approvalRequest = await _approvalRequestRepository.GetById(ApprovalRequestId.Of(request.RequestId));
            // An id that cannot be loaded ends the command with ResourceMissingException before
            // the notification service is called.
            if (approvalRequest == null)
            {
                throw new ResourceMissingException(nameof(ApprovalRequest), request.RequestId);
            }

            // The approver is rewrapped from the command's int into an ApproverId; the tenant, id,
            // requester and item come from the aggregate.
            await _userNotificationService.SendApprovalRequestedNotification(
                approvalRequest.TenantId,
                approvalRequest.Id,
                approvalRequest.RequesterId,
                ApproverId.Of(request.ApproverId),
                approvalRequest.ApprovableItem);

            return Unit.Value;
        }
    }

    internal class SendNotificationOnApprovalRequestedIntegrationEventHandler : IIntegrationEventHandler<ApprovalRequestedIntegrationEvent>
    {
        private readonly IApprovalsModule _module;

        public SendNotificationOnApprovalRequestedIntegrationEventHandler(IApprovalsModule module)
        {
            _module = module;
        }

        /// <summary>
        /// Passes the ids in the constructor's order: request, approver, then stage.
        /// </summary>
        public Task Handle(ApprovalRequestedIntegrationEvent @event)
        {
            // notify approver of approval request
            return _module.ExecuteCommand(new SendApprovalRequestedUserNotificationCommand(@event.RequestId, @event.ApproverId, @event.StageId));
        }
    }
}

/*
 * Sends approval notifications by building a notification command and passing it to the
 * notifications module. The approval-requested notice goes to the approver. It carries two
 * parameters: the requester's display name, looked up through the identity client, and an action
 * phrase. The approved and rejected notices go to the requester and carry only the action phrase,
 * so they need no identity lookup. All three methods pass the tenant, the recipient id, one
 * activity type constant, a fixed title, "homeTab" and the approval request id as text.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.Point.Approvals.Application.Notifications;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.Point.Approvals.Infrastructure.Clients.Identity;
using MivaVex.Point.Notifications.Core.Configuration;
using MivaVex.Point.Notifications.Core.Notification.Commands.SendNotification.MicrosoftTeams;

namespace MivaVex.Point.Approvals.Infrastructure.Application.Notifications;

internal sealed class UserNotificationsService : IUserNotificationService
{
    private readonly INotificationsModule _notificationsModule;
    private readonly IIdentityClient _identityClient;
    
    /// <summary>
    /// Each send method uses exactly one of these strings as the activity type of its command.
    /// </summary>
    private static class ActivityTypes
    {
        public const string ApprovalRequired = "approvalRequired";
        public const string ApprovalRequestRejected = "approvalRequestRejected";
        public const string ApprovalRequestApproved = "approvalRequestApproved";
    }

    /// <summary>
    /// These are the parameter dictionary keys. The approval-required notice fills both keys, while
    /// the approved and rejected notices fill only the action key.
    /// </summary>
    private static class Parameters
    {
        public const string RequesterParameterName = "requester";
        public const string ActionParameterName = "action";
    }
    
    public UserNotificationsService(
        INotificationsModule notificationsModule,
        IIdentityClient identityClient)
    {
        _notificationsModule = notificationsModule;
        _identityClient = identityClient;
    }
    
    public async Task SendApprovalRequestedNotification(
        TenantId tenantId, ApprovalRequestId approvalRequestId, RequesterId requesterId, ApproverId approverId,
        ApprovableItem item)
    {
        // The result is "a new Team". The approved and rejected methods prefix "for a" instead,
        // giving "for a new Team".
        var actionMessage = $"a {getActionFromApprovableItem(item)}";

        // GetUserDetails returns null for a missing user or one without a Guid; in that case the
        // requester id is used as the name.
        var requesterDetails = await _identityClient.GetUserDetails(requesterId);
        
        // The collection initializer calls Add, so a repeated key would throw ArgumentException.
        // The two constants differ.
        var parameters = new Dictionary<string, string>() {
            {Parameters.RequesterParameterName, requesterDetails?.DisplayName ?? requesterId.Value.ToString()},
            {Parameters.ActionParameterName, actionMessage},
        };

        // The recipient of this command is the approver. The approval request id goes in as its
        // string form.
        var command = new SendMicrosoftTeamsNotificationCommand(
            tenantId.Value,
            approverId.Value,
            ActivityTypes.ApprovalRequired,
            "MivaVex Point > My Requests",
            "Approval Required",
            "homeTab",
            "",
            approvalRequestId.Value.ToString(),
            "",
            parameters); 
        // No exception is caught here, so a failure in ExecuteCommand propagates to the caller
        // after the identity lookup has already run.
        await _notificationsModule.ExecuteCommand(command);
    }

    public async Task SendRequestApprovedNotification(
        TenantId tenantId, ApprovalRequestId approvalRequestId, RequesterId requesterId, ApprovableItem item)
    {
        var actionMessage = $"for a {getActionFromApprovableItem(item)}";
        var parameters = new Dictionary<string, string>() { {Parameters.ActionParameterName, actionMessage}};
        
        // The recipient is the requester, and only the action parameter is sent.
        var command = new SendMicrosoftTeamsNotificationCommand(
            tenantId.Value,
            requesterId.Value,
            ActivityTypes.ApprovalRequestApproved,
            "MivaVex Point > My Requests",
            "Request Approved",
            "homeTab",
            "",
            approvalRequestId.Value.ToString(),
            "",
            parameters); 
        await _notificationsModule.ExecuteCommand(command);
    }

    public async Task SendRequestRejectedNotification(
        TenantId tenantId, ApprovalRequestId approvalRequestId, RequesterId requesterId, ApprovableItem item)
    {
        var actionMessage = $"for a {getActionFromApprovableItem(item)}";
        var parameters = new Dictionary<string, string>() { {Parameters.ActionParameterName, actionMessage}};
        
        // This matches the approved notice except for the activity type and the title.
        var command = new SendMicrosoftTeamsNotificationCommand(
            tenantId.Value,
            requesterId.Value,
            ActivityTypes.ApprovalRequestRejected,
            "MivaVex Point > My Requests",
            "Request Rejected",
            "homeTab",
            "",
            approvalRequestId.Value.ToString(),
            "",
            parameters); 
        await _notificationsModule.ExecuteCommand(command);
    }

    /// <summary>
    /// The item is ignored and the same phrase is always returned, so every notification describes
    /// a new Team whatever the item's type.
    /// </summary>
    private static string getActionFromApprovableItem(ApprovableItem item)
    {
        return "new Team";
    }
}

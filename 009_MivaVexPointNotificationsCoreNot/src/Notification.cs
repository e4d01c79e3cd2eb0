/*
 * Notification aggregate holding a notification's content, tenant, request time and dispatch
 * progress. It enforces the state transitions between DispatchPending, Dispatching, Dispatched and
 * Failed. Dispatch moves a pending notification to Dispatching and raises a
 * DispatchRequestedDomainEvent. MarkAsDispatched and IncrementFailCount then record the outcome of
 * that attempt, and both require the Dispatching state. Disallowed transitions throw
 * NotificationInvalidStateException.
 */
using System;
using System.Collections.Generic;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Notifications.Core.Notification.Events.DispatchRequested;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent;
using MivaVex.Point.Notifications.Core.Notification.NotificationContent.MicrosoftTeams;

namespace MivaVex.Point.Notifications.Core.Notification
{
    public class Notification : Entity, IAggregateRoot
    {
        public NotificationId Id { get; }
        public NotificationTypeEnum NotificationType { get; }
        public int TenantId { get; }
        public NotificationStateEnum NotificationState { get; private set; }
        public NotificationContentBase Content { get; }
        public DateTime RequestedOn { get; }
        public int RetryCount { get; private set; }
        public string ErrorMsg { get; private set; }

        TypedIdValueBase IAggregateRoot.Id => Id;

        /// <summary>
        /// Restores a notification with every stored value as given, including state, retry count
        /// and error message.
        /// </summary>
        internal Notification(NotificationId id, NotificationTypeEnum notificationType, NotificationStateEnum notificationState, NotificationContentBase notificationContent, DateTime requestedOn, int tenantId, int retryCount, string errorMsg)
        {
            Id = id;
            NotificationType = notificationType;
            NotificationState = notificationState;
            Content = notificationContent;
            TenantId = tenantId;
            RequestedOn = requestedOn;
            RetryCount = retryCount;
            ErrorMsg = errorMsg;
        }

        // Create notification method from passed values
        public Notification(NotificationId id, NotificationTypeEnum notificationType, NotificationStateEnum notificationState,
            NotificationContentBase notificationContent, int tenantId)
            : this(id, notificationType, notificationState, notificationContent, DateTime.UtcNow, tenantId, 0, null)
        {
        }

        /// <summary>
        /// A pending notification becomes Dispatching and raises the event. Repeated calls while
        /// Dispatching, or after Dispatched, do nothing, so no second event is raised.
        /// </summary>
        public void Dispatch()
        {
            if (NotificationState == NotificationStateEnum.Failed)
                throw new NotificationInvalidStateException("Cannot dispatch failed notification");

            if (NotificationState == NotificationStateEnum.Dispatched ||
                NotificationState == NotificationStateEnum.Dispatching)
                return;

            NotificationState = NotificationStateEnum.Dispatching;
            AddDomainEvent(new DispatchRequestedDomainEvent(Id));
        }

        public void IncrementFailCount(string errorMsg, int maxRetryCount)
        {
            if (NotificationState != NotificationStateEnum.Dispatching)
                throw new NotificationInvalidStateException(
                    "Cannot increment fail count for notification that is not dispatching");

            ErrorMsg = errorMsg;

            // Worked example with maxRetryCount 3: at RetryCount 0, 1 and 2 the check passes, and
            // the notification goes back to DispatchPending with RetryCount 1, 2 and 3. The next
            // failure finds 3 < 3 false and sets Failed, after four failed attempts in all.
            // ErrorMsg always holds the latest message.
            if (RetryCount < maxRetryCount)
            {
                RetryCount++;
                NotificationState = NotificationStateEnum.DispatchPending;
            }
            else
            {
                NotificationState = NotificationStateEnum.Failed;
            }
        }

        public void MarkAsDispatched()
        {
            if (NotificationState != NotificationStateEnum.Dispatching)
                throw new NotificationInvalidStateException("Dispatch cannot be successful because dispatching did not started");

            NotificationState = NotificationStateEnum.Dispatched;
        }

        /// <summary>
        /// Only Id is yielded as an identity component, so state, content and retry count play no
        /// part in entity identity.
        /// </summary>
        protected override IEnumerable<object> GetIdentityComponents()
        {
            yield return Id;
        }
    }
}

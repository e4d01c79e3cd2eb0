using Newtonsoft.Json;
using MivaVex.Point.Application.SeedWork.IntegrationEvents;

namespace MivaVex.Point.Notifications.Core.Notification.Events.DispatchRequested
{
    /// <summary>
    /// Integration event used for communication between modules. This event is handled by notifications background job.
    /// </summary>
    internal class DispatchRequestedIntegrationEvent : IntegrationEvent<DispatchRequestedDomainEvent>
    {
        /// <summary>
        /// We can not pass Id because integration events are deserialized to simple object and not to TypedIdValueBase
        /// </summary>
        public int NotificationId { get; private set; }
        /// <summary>
        /// Used when the event is deserialized from the bus, which passes only the plain integer
        /// id.
        /// </summary>
        [JsonConstructor]
        public DispatchRequestedIntegrationEvent(int notificationId)
        {
            NotificationId = notificationId;
        }

        /// <summary>
        /// Flattens the typed id to its integer value for transport.
        /// </summary>
        public DispatchRequestedIntegrationEvent(DispatchRequestedDomainEvent domainEvent) : base(domainEvent)
        {
            NotificationId = domainEvent.NotificationId.Value;
        }
    }
}

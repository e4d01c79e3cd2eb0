/*
 * Read-side implementation that answers detail queries. It loads the aggregate through the
 * repository and copies its id, state and retry count into a NotificationDetailsDto.
 */
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Exceptions;
using MivaVex.Point.Notifications.Core.Notification.Queries.GetNotificationDetails;

namespace MivaVex.Point.Notifications.Core.Notification
{
    // Gets the data directly from aggregate root and maps it to the dto
    internal class NotificationQueries : INotificationQueries
    {
        private readonly INotificationRepository _notificationRepository;

        public NotificationQueries(INotificationRepository notificationRepository)
        {
            _notificationRepository = notificationRepository;
        }

        public async Task<NotificationDetailsDto> GetNotificationDetails(int id)
        {
            var notification = await _notificationRepository.GetById(NotificationId.Of(id));

            // A missing id raises ResourceMissingException instead of returning null.
            if (notification == null)
                throw new ResourceMissingException("Notification", id);

            return new NotificationDetailsDto(
                notification.Id.Value,
                notification.NotificationState,
                notification.RetryCount);
        }
    }
}

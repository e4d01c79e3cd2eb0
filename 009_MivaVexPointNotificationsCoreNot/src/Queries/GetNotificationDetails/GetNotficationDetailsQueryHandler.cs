/*
 * Query handler that passes the requested id to INotificationQueries and returns its details DTO
 * unchanged. Any exception from the queries object, such as one for a missing id, reaches the
 * caller.
 */
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Application.SeedWork.Queries;

namespace MivaVex.Point.Notifications.Core.Notification.Queries.GetNotificationDetails
{
    public class GetNotficationDetailsQueryHandler : IQueryHandler<GetNotificationDetailsQuery, NotificationDetailsDto>
    {
        private readonly INotificationQueries _notificationQueries;

        public GetNotficationDetailsQueryHandler(INotificationQueries notificationQueries)
        {
            _notificationQueries = notificationQueries;
        }

        public async Task<NotificationDetailsDto> Handle(GetNotificationDetailsQuery request, CancellationToken cancellationToken)
        {
            return await _notificationQueries.GetNotificationDetails(request.Id);
        }
    }
}

using MivaVex.Point.Application.SeedWork.Queries;

namespace MivaVex.Point.Notifications.Core.Configuration
{
    /// <summary>
    /// A query of the notifications module; INotificationsModule executes it.
    /// </summary>
    public interface INotificationsQuery<out TResult> : IQuery<TResult>
    {
    }
}

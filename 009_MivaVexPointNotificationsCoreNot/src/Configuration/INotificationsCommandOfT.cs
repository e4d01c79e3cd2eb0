using MivaVex.Point.Application.SeedWork.Commands;

namespace MivaVex.Point.Notifications.Core.Configuration
{
    /// <summary>
    /// A command of the notifications module that returns a TResult; INotificationsModule
    /// executes it.
    /// </summary>
    public interface INotificationsCommand<out TResult> : ICommand<TResult>
    {
    }
}

using MivaVex.Point.Application.SeedWork.Commands;

namespace MivaVex.Point.Notifications.Core.Configuration
{
    /// <summary>
    /// A command of the notifications module without a result; INotificationsModule executes it.
    /// </summary>
    public interface INotificationsCommand : ICommand
    {
    }
}

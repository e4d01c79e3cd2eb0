/*
 * Entry point for running module commands, with or without a result, and queries that return a
 * typed result.
 */
using System.Threading.Tasks;

namespace MivaVex.Point.Notifications.Core.Configuration
{
    public interface INotificationsModule
    {
        Task<TResult> ExecuteCommand<TResult>(INotificationsCommand<TResult> command);
        Task ExecuteCommand(INotificationsCommand command);
        Task<TResult> ExecuteQuery<TResult>(INotificationsQuery<TResult> query);
    }
}

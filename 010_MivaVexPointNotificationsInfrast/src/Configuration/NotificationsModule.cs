/*
 * Serves as the entry point to the notifications module. Each public method forwards the command
 * or query unchanged to the base class's executeCommand or executeQuery and returns its task. The
 * Unity container is handed to the base constructor.
 */
using System.Threading.Tasks;
using MivaVex.Point.Infrastructure.Shared;
using MivaVex.Point.Notifications.Core.Configuration;
using Unity;

namespace MivaVex.Point.Notifications.Infrastructure.Configuration
{
    class NotificationsModule : ApplicationModuleBase, INotificationsModule
    {
        public NotificationsModule(IUnityContainer container) : base(container)
        {

        }

        public Task<TResult> ExecuteCommand<TResult>(INotificationsCommand<TResult> command)
        {
            return executeCommand(command);
        }

        public Task ExecuteCommand(INotificationsCommand command)
        {
            return executeCommand(command);
        }

        public Task<TResult> ExecuteQuery<TResult>(INotificationsQuery<TResult> query)
        {
            return executeQuery(query);
        }
    }
}

/*
 * Wires the users worker into the command bus. RegisterUnityContainer must store the container
 * before Configure resolves ICommandBus from it. Configure subscribes the collect-users handler to
 * the users sync queue.
 */
using MivaVex.SecurityManager.Office365UsersWorker.Bus;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using Unity;

namespace MivaVex.SecurityManager.Office365UsersWorker
{
    public class Startup
    {
        private static IUnityContainer _unityContainer;

        public static void Configure()
        {
            _unityContainer.Resolve<ICommandBus>()
                .Subscribe<CollectOffice365UsersCommand, CollectOffice365UsersCommandHandler>(Parameters.ServiceBusUsersSyncQueueName);
        }

        public static void RegisterUnityContainer(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;
        }
    }
}

/*
 * Wires the global admin worker into the command bus. RegisterUnityContainer must run before
 * Configure, because Configure resolves ICommandBus from the stored container. It then subscribes
 * the collect-admins handler to the global admins sync queue.
 */
using MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker.Bus;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using Unity;

namespace MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker
{
    public class Startup
    {
        private static IUnityContainer _unityContainer;

        public static void Configure()
        {
            _unityContainer.Resolve<ICommandBus>()
                .Subscribe<CollectOffice365GlobalAdminsCommand, CollectOffice365GlobalAdminsCommandHandler>(Parameters.ServiceBusGlobalAdminsSyncQueueName);
            
        }

        public static void RegisterUnityContainer(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;
        }
    }
}

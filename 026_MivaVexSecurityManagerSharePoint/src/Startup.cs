/*
 * Sets up command handling for the worker. RegisterUnityContainer stores the container, and
 * Configure, which must run afterwards, subscribes the site collection handler to the sync queue.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SharePointWorker.Bus;
using Unity;

namespace MivaVex.SecurityManager.SharePointWorker
{
    public class Startup
    {
        private static IUnityContainer _unityContainer;

        public static void Configure()
        {
            // Throws NullReferenceException if called before RegisterUnityContainer.
            _unityContainer.Resolve<ICommandBus>()
                .Subscribe<CollectSharePointSiteCommand, CollectSharePointSiteCommandHandler>(Parameters.ServiceBusSharePointSyncQueueName);
        }

        public static void RegisterUnityContainer(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;
        }
    }
}

/*
 * Wires the groups worker to the command bus: a container is stored first, then Configure
 * subscribes the collect command handler to the sync queue.
 */
using MivaVex.SecurityManager.Office365GroupsWorker.Bus;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using Unity;

namespace MivaVex.SecurityManager.Office365GroupsWorker
{
    public class Startup
    {
        private static IUnityContainer _unityContainer;

        /// <summary>
        /// Needs RegisterUnityContainer to have run first, as it resolves the bus from the stored
        /// container.
        /// </summary>
        public static void Configure()
        {
            _unityContainer.Resolve<ICommandBus>()
                .Subscribe<CollectOffice365GroupsCommand, CollectOffice365GroupsCommandHandler>(Parameters.ServiceBusGroupsSyncQueueName)
                ;
        }

        public static void RegisterUnityContainer(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;
        }
    }

    class Parameters
    {
        public static string ServiceBusGroupsSyncQueueName = "groups-sync-queue";
    }

}

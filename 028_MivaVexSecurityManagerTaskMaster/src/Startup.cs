/*
 * Wires the task master into the Unity container and subscribes its priority command handlers.
 * RegisterUnityContainer must run before Configure, because Configure resolves the command bus
 * from the stored container, which is null until then. The publishers are registered as
 * singletons, so the published-state lookup each one keeps survives between timer passes.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster.Bus;
using MivaVex.SecurityManager.TaskMaster.Publishers;
using Unity;

namespace MivaVex.SecurityManager.TaskMaster
{
    public class Startup
    {
        static IUnityContainer _unityContainer = null;

        public static void Configure()
        {
            var commandBus = _unityContainer.Resolve<ICommandBus>();


            //subscriptions here


            commandBus.Subscribe<AutoDiscoverPriorityCommand, AutoDiscoverPriorityCommandHandler>(Parameters.ServiceBusTaskMasterSyncQueueName);
            // All four priority commands are received on the same task-master queue.
            commandBus.Subscribe<UserDiscoverPriorityCommand, UserDiscoverPriorityCommandHandler>(Parameters.ServiceBusTaskMasterSyncQueueName);
            commandBus.Subscribe<GroupsSyncPriorityCommand, GroupsSyncPriorityCommandHandler>(Parameters.ServiceBusTaskMasterSyncQueueName);
            commandBus.Subscribe<UpdateSiteToPriorityRefreshCommand, UpdateSiteToPriorityRefreshCommandHandler>(Parameters.ServiceBusTaskMasterSyncQueueName);

        }

        public static void RegisterUnityContainer(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;

            // Each interface maps to one shared instance for the lifetime of the container.
            unityContainer.RegisterSingleton<ISiteCollectionPublisher, SiteCollectionPublisher>();
            unityContainer.RegisterSingleton<ISecurityGroupsPublisher, SecurityGroupsPublisher>();
            unityContainer.RegisterSingleton<IUsersRefreshPublisher, UsersRefreshPublisher>();
            unityContainer.RegisterSingleton<IAutodiscoverPublisher, AutodiscoverPublisher>();
            unityContainer.RegisterSingleton<IGlobalAdminsPublisher, GlobalAdminsPublisher>();
            unityContainer.RegisterSingleton<IUnusedContentPublisher, UnusedContentPublisher>();
        }
    }
}

/*
 * Stores a Unity container, then resolves the command bus from it to subscribe the autodiscover
 * handler to its queue; RegisterUnityContainer must run before Configure, which otherwise
 * dereferences a null field.
 */
using System;
using Unity;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.AutoDiscoverWorker.Bus;

namespace MivaVex.SecurityManager.AutoDiscoverWorker
{
    public class Startup
    {
        private static IUnityContainer _unityContainer;

        public static void Configure()
        {
            _unityContainer.Resolve<ICommandBus>()
                .Subscribe<AutoDiscoverCommand, AutoDiscoverCommandHandler>(Parameters.ServiceBusAutoDiscoverySyncQueueName);
        }

        public static void RegisterUnityContainer(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;
        }
    }
}

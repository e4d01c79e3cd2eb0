/*
 * Wires the worker to its queue. RegisterUnityContainer must store the container before Configure
 * runs, or Configure dereferences a null field. Configure then subscribes the detection command
 * handler to the unused content queue.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.UnusedContentWorker.Bus;
using Unity;

namespace MivaVex.SecurityManager.UnusedContentWorker
{
    public class Startup
    {
        static IUnityContainer _unityContainer;

        public static void Configure()
        {
            _unityContainer.Resolve<ICommandBus>().Subscribe<DetectUnusedContentCommand, DetectUnusedContentCommandHandler>(Parameters.ServiceBusUnusedContentSyncQueueName);
            
        }

        public static void RegisterUnityContainer(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;
        }
    }
}

/*
 * Wires the worker to the bus. RegisterUnityContainer stores the container in a static field, and
 * Configure resolves the command bus from it and subscribes ExportQueueCommandHandler to
 * ExportQueueCommand on the report export queue name.
 */
using MivaVex.SecurityManager.ExportQueueWorker.Bus;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;
using MivaVex.SecurityManager.Business;
using Unity;

namespace MivaVex.SecurityManager.ExportQueueWorker
{
    public class Startup
    {
        private static IUnityContainer _unityContainer;

        /// <summary>
        /// Must be called after RegisterUnityContainer; otherwise the static container is null and
        /// the Resolve call throws.
        /// </summary>
        public static void Configure()
        {
            _unityContainer.Resolve<ICommandBus>().Subscribe<ExportQueueCommand, ExportQueueCommandHandler>(Parameters.ServiceBusReportExportQueueName);
        }

        public static void RegisterUnityContainer(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;
        }
    }

    public class Parameters
    {
        public static string ServiceBusReportExportQueueName = "report-export-queue";
    }
}

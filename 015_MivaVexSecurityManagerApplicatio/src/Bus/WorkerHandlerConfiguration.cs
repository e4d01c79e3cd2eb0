/*
 * Subscribes seven worker return commands on the application sync queue, each to the handler in
 * this namespace that processes it. Configure resolves the command bus from the Unity container
 * and stores it in a static field. It then passes each command and handler pair to the private
 * helper, which reads that field. Configure must therefore run once, after ICommandBus is
 * registered. ResetLicenseHandler and SettingsUpdateHandler are not subscribed here; they have
 * their own static configure methods.
 */
using System;
using Microsoft.Extensions.Options;
using MivaVex.SecurityManager.Application.Bus.WorkerHandlers;
using MivaVex.SecurityManager.AutoDiscoverWorker.Bus;
using MivaVex.SecurityManager.ExportQueueWorker.Bus;
using MivaVex.SecurityManager.Office365GroupsWorker.Bus;
using MivaVex.SecurityManager.Office365UsersWorker.Bus;
using MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker.Bus;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SharePointWorker.Bus;
using MivaVex.SecurityManager.TaskMaster;
using MivaVex.SecurityManager.UnusedContentWorker.Bus;
using Unity;

namespace MivaVex.SecurityManager.Application.Bus
{
    public class WorkerHandlerConfiguration
    {
        private static ICommandBus _bus;
        public static void Configure(IUnityContainer unityContainer)
        {
            // This must come before the subscribe calls, because they use the static field and
            // would find it null if it were not set first.
            _bus = unityContainer.Resolve<ICommandBus>();
            subscribe<AutoDiscoverReturnCommand, AutoDiscoverWorkerHandler>();
            subscribe<CollectOffice365UsersReturnCommand, Office365UsersWorkerHandler>();
            subscribe<CollectOffice365GlobalAdminsReturnCommand, Office365GlobalAdminsWorkerHandler>();
            subscribe<CollectSharePointSiteReturnCommand, SharePointWorkerHandler>();
            subscribe<CollectOffice365GroupReturnCommand, Office365GroupWorkerHandler>();
            subscribe<DetectUnusedContentReturnCommand, DetectUnusedContentWorkerHandler>();
            subscribe<ExportQueueReturnCommand, ExportQueueWorkerHandler>();
        }
        /// <summary>
        /// The constraint ties each handler to exactly the command type it is subscribed for, so a
        /// mismatched pair does not compile.
        /// </summary>
        private static void subscribe<T, TH>() where T : ServiceBusCommand where TH : ICommandBusHandler<T>
        {
            // Every pair goes to the same queue, whose name comes from Parameters, not from
            // ServiceBusParameters.
            _bus.Subscribe<T, TH>(Parameters.ApplicationSyncQueueName);
        }
        
    }
}

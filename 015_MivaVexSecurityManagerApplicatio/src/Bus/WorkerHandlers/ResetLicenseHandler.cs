/*
 * Handles a license reset command by calling L.Reset and then clearing the settings service cache.
 * One static method subscribes the handler on the backend sync queue, and the other subscribes it
 * on the application sync queue.
 */
using MivaVex.SecurityManager.Business.Activation;
using MivaVex.SecurityManager.Business.Bus.Commands;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster;
using System.Threading.Tasks;
using Unity;

namespace MivaVex.SecurityManager.Application.Bus.WorkerHandlers
{
    public class ResetLicenseHandler : ICommandBusHandler<ResetLicenseCommand>
    {
        private readonly ISettingsService _settingsService;

        public ResetLicenseHandler(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public int GetMessagePriority()
        {
            return 0;
        }

        /// <summary>
        /// This method is not async, so an exception from L.Reset is thrown directly to the caller,
        /// the cache clear is skipped, and no faulted task is returned.
        /// </summary>
        public Task Handle(ResetLicenseCommand command)
        {
            L.Reset();
            _settingsService.ClearCache();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Each configure method resolves ICommandBus from the container when it is called, so the
        /// bus must already be registered.
        /// </summary>
        public static void ConfigureForBackground(IUnityContainer unityContainer)
        {
            var bus = unityContainer.Resolve<ICommandBus>();
            bus.Subscribe<ResetLicenseCommand, ResetLicenseHandler>(Parameters.BackendSyncQueueName);
        }

        public static void ConfigureForHost(IUnityContainer unityContainer)
        {
            var bus = unityContainer.Resolve<ICommandBus>();
            bus.Subscribe<ResetLicenseCommand, ResetLicenseHandler>(Parameters.ApplicationSyncQueueName);
        }
    }
}

/*
 * Refreshes cached configuration after a settings change arrives on the backend sync queue. Point
 * roles are recalculated first, but only when the command flags point security settings as
 * updated. After that, global options are force-refreshed, the settings cache is cleared and the
 * management operation configuration dictionary is rebuilt. Configure performs the subscription
 * and needs ICommandBus registered in the container.
 */
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.TaskMaster;
using System.Threading.Tasks;
using Unity;

namespace MivaVex.SecurityManager.Application.Bus.WorkerHandlers
{
    public class SettingsUpdateHandler : ICommandBusHandler<SettingsUpdateCommand>
    {
        private readonly ISettingsService _settingsService;
        private readonly IPointRolesService _pointRolesService;
        private readonly IGlobalOptionsService _globalOptionsService;

        public SettingsUpdateHandler(ISettingsService settingsService, IPointRolesService pointRolesService, IGlobalOptionsService globalOptionsService)
        {
            _settingsService = settingsService;
            _pointRolesService = pointRolesService;
            _globalOptionsService = globalOptionsService;
        }

        public async Task Handle(SettingsUpdateCommand command)
        {
            // The recalculation is awaited before the refreshes; if it throws, none of the three
            // refreshes below runs for this message.
            if (command.PointSecuritySettingsUpdated)
            {
                await _pointRolesService.RecalculatePointRoles();
            }
            // These three steps run on every settings update, whatever the flag says.
            _globalOptionsService.ForceRefresh();
            _settingsService.ClearCache();
            ManagementConfigurationCache.Instance.RefreshOperationConfigurationDictionary();
        }

        public int GetMessagePriority()
        {
            return 0;
        }

        public static void Configure(IUnityContainer unityContainer)
        {
            var bus = unityContainer.Resolve<ICommandBus>();
            // The handler is subscribed on the backend sync queue, not the application sync queue
            // used by WorkerHandlerConfiguration.
            bus.Subscribe<SettingsUpdateCommand, SettingsUpdateHandler>(Parameters.BackendSyncQueueName);
        }
    }
}

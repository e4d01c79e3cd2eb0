/*
 * Passes each auto-discover return command from the bus to the tenant notifier, awaiting it so
 * that notifier failures surface through the returned task.
 */
using System;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Application.SignalR.Notifiers;
using MivaVex.SecurityManager.AutoDiscoverWorker.Bus;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Application.Bus.WorkerHandlers
{
    public class AutoDiscoverWorkerHandler : ICommandBusHandler<AutoDiscoverReturnCommand>
    {
        private readonly ITenantNotifier _tenantNotifier;
        
        public AutoDiscoverWorkerHandler(ITenantNotifier tenantNotifier)
        {
            _tenantNotifier = tenantNotifier;
        }

        public async Task Handle(AutoDiscoverReturnCommand command)
        {
            await _tenantNotifier.NotifyAutoDiscoverSyncMetaData(command);
        }

        /// <summary>
        /// Every handler in this folder returns 0 as its message priority.
        /// </summary>
        public int GetMessagePriority()
        {
            return 0;
        }
    }
}

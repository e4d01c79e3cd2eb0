/*
 * Handles a users collection result by notifying the tenant of the sync metadata and then
 * recalculating point roles.
 */
using System;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Application.SignalR.Notifiers;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Office365UsersWorker.Bus;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Application.Bus.WorkerHandlers
{
    public class Office365UsersWorkerHandler : ICommandBusHandler<CollectOffice365UsersReturnCommand>
    {
        private readonly ITenantNotifier _tenantNotifier;
        private readonly IPointRolesService _pointRolesService;
        public Office365UsersWorkerHandler(ITenantNotifier tenantNotifier, IPointRolesService pointRolesService)
        {
            _tenantNotifier = tenantNotifier;
            _pointRolesService = pointRolesService;
        }

        public async Task Handle(CollectOffice365UsersReturnCommand command)
        {
            await _tenantNotifier.NotifyUsersSyncMetaData(command);
            // This runs only after the notification has completed; if the notification throws,
            // point roles are not recalculated for this message.
            await _pointRolesService.RecalculatePointRoles();
        }

        public int GetMessagePriority()
        {
            return 0;
        }
    }
}

/*
 * Recalculates point roles whenever a global admins collection result arrives.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker.Bus;
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Application.Bus.WorkerHandlers
{
    public class Office365GlobalAdminsWorkerHandler : ICommandBusHandler<CollectOffice365GlobalAdminsReturnCommand>
    {
        private readonly IPointRolesService _pointRolesService;

        public Office365GlobalAdminsWorkerHandler(IPointRolesService pointRolesService)
        {
            _pointRolesService = pointRolesService;
        }

        /// <summary>
        /// The command's contents are never read; each message only triggers the awaited
        /// recalculation, and any exception from it surfaces through the returned task.
        /// </summary>
        public async Task Handle(CollectOffice365GlobalAdminsReturnCommand command)
        {
            await _pointRolesService.RecalculatePointRoles();
        }

        public int GetMessagePriority()
        {
            return 0;
        }
    }
}

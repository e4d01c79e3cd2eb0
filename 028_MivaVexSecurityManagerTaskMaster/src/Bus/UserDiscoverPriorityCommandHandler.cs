/*
 * Handles UserDiscoverPriorityCommand by asking the users refresh publisher for a priority refresh
 * of the command's tenant. It passes the injected command bus and the command's IsManualTriggered
 * flag.
 */
using MivaVex.SecurityManager.TaskMaster.Publishers;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class UserDiscoverPriorityCommandHandler : ICommandBusHandler<UserDiscoverPriorityCommand>
    {
        private ICommandBus _commandBus;
        private readonly IUsersRefreshPublisher _usersRefreshPublisher;

        public UserDiscoverPriorityCommandHandler(ICommandBus commandBus, IUsersRefreshPublisher usersRefreshPublisher)
        {
            _commandBus = commandBus;
            _usersRefreshPublisher = usersRefreshPublisher;
        }

        public async Task Handle(UserDiscoverPriorityCommand command)
        {
            _usersRefreshPublisher.RequestPriorityRefresh(_commandBus, command.TenantId, command.IsManualTriggered);
        }

		/// <summary>
		/// Returns a fixed 10, matching the other priority handlers.
		/// </summary>
		public int GetMessagePriority()
		{
			return 10;
		}
	}
}

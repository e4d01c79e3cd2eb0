/*
 * Handles AutoDiscoverPriorityCommand by asking the autodiscover publisher for a priority refresh
 * of the command's tenant. It passes along the command bus it was built with and the command's
 * IsManualTriggered flag.
 */
using MivaVex.SecurityManager.TaskMaster.Publishers;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class AutoDiscoverPriorityCommandHandler : ICommandBusHandler<AutoDiscoverPriorityCommand>
    {
        private readonly ICommandBus _commandBus;
        private readonly IAutodiscoverPublisher _autodiscoverPublisher;

        public AutoDiscoverPriorityCommandHandler(ICommandBus commandBus, IAutodiscoverPublisher autodiscoverPublisher)
        {
            _commandBus = commandBus;
            _autodiscoverPublisher = autodiscoverPublisher;
        }

        public async Task Handle(AutoDiscoverPriorityCommand command)
        {
            _autodiscoverPublisher.RequestPriorityRefresh(_commandBus, command.TenantId, command.IsManualTriggered);
        }

		/// <summary>
		/// Returns a fixed 10, the same value every priority handler in this folder returns.
		/// </summary>
		public int GetMessagePriority()
		{
			return 10;
		}
	}
}

/*
 * Handles UpdateSiteToPriorityRefreshCommand by requesting a priority refresh of one site and
 * then, if present, its connected group. Both requests go through the injected bus with the
 * command's IsManualTriggered flag, and a command with RefreshAllSites set publishes nothing here.
 */
using MivaVex.SecurityManager.TaskMaster.Publishers;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class UpdateSiteToPriorityRefreshCommandHandler : ICommandBusHandler<UpdateSiteToPriorityRefreshCommand>
    {
        private ICommandBus _commandBus;
        private readonly ISecurityGroupsPublisher _groupsPublisher;
        private readonly ISiteCollectionPublisher _siteCollectionPublisher;

        public UpdateSiteToPriorityRefreshCommandHandler(
            ICommandBus commandBus,
            ISecurityGroupsPublisher groupsPublisher,
            ISiteCollectionPublisher siteCollectionPublisher
        )
        {
            _commandBus = commandBus;
            _groupsPublisher = groupsPublisher;
            _siteCollectionPublisher = siteCollectionPublisher;
        }

        public async Task Handle(UpdateSiteToPriorityRefreshCommand command)
        {
            // Example: site 12 with group G requests site 12 and then group G; site 0 skips the
            // whole block.
            if (command.RefreshAllSites == false)
            {
                _siteCollectionPublisher.RequestPriorityRefresh(_commandBus, command.SiteDatabaseId, command.IsManualTriggered);

                // The group request only happens for a single-site command and always comes after
                // the site request.
                if (command.ConnectedGroupId != null)
                {
                    _groupsPublisher.RequestPriorityRefresh(_commandBus, command.ConnectedGroupId.Value, command.IsManualTriggered);
                }
            }
        }

		public int GetMessagePriority()
		{
			return 10;
		}
	}
}

/*
 * Turns one GroupsSyncPriorityCommand into several priority refresh requests: first the group,
 * then the main site if SiteId is set, then each additional site. All requests go through the same
 * injected command bus and carry the command's IsManualTriggered flag.
 */
using MivaVex.SecurityManager.TaskMaster.Publishers;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class GroupsSyncPriorityCommandHandler : ICommandBusHandler<GroupsSyncPriorityCommand>
    {
        private ICommandBus _commandBus;
        private readonly ISecurityGroupsPublisher _groupsPublisher;
        private readonly ISiteCollectionPublisher _siteCollectionPublisher;

        public GroupsSyncPriorityCommandHandler(
            ICommandBus commandBus,
            ISecurityGroupsPublisher groupsPublisher,
            ISiteCollectionPublisher siteCollectionPublisher)
        {
            _commandBus = commandBus;
            _groupsPublisher = groupsPublisher;
            _siteCollectionPublisher = siteCollectionPublisher;
        }

        public async Task Handle(GroupsSyncPriorityCommand command)
        {
            _groupsPublisher.RequestPriorityRefresh(_commandBus, command.GroupId, command.IsManualTriggered);

            // A command with no SiteId skips this step but still reaches the additional sites
            // below.
            if (command.SiteId != null)
            {
                _siteCollectionPublisher.RequestPriorityRefresh(_commandBus, command.SiteId.Value, command.IsManualTriggered);
            }

            // Null AdditionalSiteIds ends the handler here, while an empty list runs the loop zero
            // times. Example: SiteId 5 with additional ids {7, 9} requests the group, then 5, 7
            // and 9 in that order.
            if (command.AdditionalSiteIds == null)
            {
                return;
            }

            // Ids are not deduplicated, so a repeated id, or one equal to SiteId, is requested
            // again.
            foreach (var additionalSiteId in command.AdditionalSiteIds)
            {
                _siteCollectionPublisher.RequestPriorityRefresh(_commandBus, additionalSiteId, command.IsManualTriggered);
            }
        }

		public int GetMessagePriority()
		{
            return 10;
		}
	}
}

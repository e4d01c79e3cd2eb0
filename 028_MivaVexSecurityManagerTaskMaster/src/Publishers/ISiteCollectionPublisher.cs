/*
 * Extends IPublisher with a priority refresh request for one site, given by int id, through the
 * given bus.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    public interface ISiteCollectionPublisher : IPublisher
    {
        void RequestPriorityRefresh(ICommandBus commandBus, int siteId, bool isManualTriggered);
    }
}

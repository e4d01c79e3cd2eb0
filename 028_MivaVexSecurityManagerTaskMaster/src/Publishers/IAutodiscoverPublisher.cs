/*
 * Extends IPublisher with a priority refresh request for one tenant, given by int id, sent through
 * the passed command bus.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    public interface IAutodiscoverPublisher : IPublisher
    {
        void RequestPriorityRefresh(ICommandBus commandBus, int tenantId, bool isManualTriggered);
    }
}

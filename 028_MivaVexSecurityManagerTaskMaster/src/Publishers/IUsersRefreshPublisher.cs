/*
 * Extends IPublisher with a priority users refresh request for one tenant through the given bus.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    public interface IUsersRefreshPublisher : IPublisher
    {
        void RequestPriorityRefresh(ICommandBus commandBus, int tenantId, bool isManualTriggered);
    }
}

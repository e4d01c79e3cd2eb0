/*
 * Base contract for publishers: process work and publish the resulting commands on the given bus.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    public interface IPublisher
    {
        void ProcessAndPublishCommands(ICommandBus commandBus);
    }
}

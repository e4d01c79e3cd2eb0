/*
 * Extends IPublisher with a priority refresh request for one security group, identified by Guid,
 * through the given bus.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using System;

namespace MivaVex.SecurityManager.TaskMaster.Publishers
{
    public interface ISecurityGroupsPublisher : IPublisher
    {
        void RequestPriorityRefresh(ICommandBus commandBus, Guid groupId, bool isManualTriggered);
    }
}

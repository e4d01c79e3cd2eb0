/*
 * Bus command carrying only the id of the tenant whose users are to be discovered.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Application.Bus
{
    public class UserDiscoverPriorityCommand: ServiceBusCommand
    {
        public int TenantId { get; }
        public UserDiscoverPriorityCommand(int tenantId)
        {
            TenantId = tenantId;
        }
        public override string Name => "UserDiscoverPriorityCommand";
    }
}

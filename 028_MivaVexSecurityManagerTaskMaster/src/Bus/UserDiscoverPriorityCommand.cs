/*
 * Bus command naming one tenant whose users get a priority refresh.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.TaskMaster.Bus
{
    public class UserDiscoverPriorityCommand : ServiceBusCommand
    {
        public int TenantId { get; }

        public UserDiscoverPriorityCommand(int tenantId)
        {
            TenantId = tenantId;
        }

        public override string Name
        {
            get { return nameof(UserDiscoverPriorityCommand); }
        }
    }
}

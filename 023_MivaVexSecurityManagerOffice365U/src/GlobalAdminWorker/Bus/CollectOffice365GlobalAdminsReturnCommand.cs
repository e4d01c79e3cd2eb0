/*
 * Return message naming the tenant database id whose global-admin collection has finished, whether
 * it succeeded or failed.
 */
using MivaVex.SecurityManager.ServiceBus.Abstractions;

namespace MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker.Bus
{
    public class CollectOffice365GlobalAdminsReturnCommand : ServiceBusCommand
    {
        public int DatabaseId { get; set; }

        public CollectOffice365GlobalAdminsReturnCommand(int databaseId)
        {
            DatabaseId = databaseId;
        }

        public override string Name => nameof(CollectOffice365GlobalAdminsReturnCommand);
    }
}

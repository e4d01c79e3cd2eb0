/*
 * Holds the queue name that the global admin command handler is subscribed to.
 */
namespace MivaVex.SecurityManager.Office365UsersWorker.GlobalAdminWorker
{
    class Parameters
    {
        public static string ServiceBusGlobalAdminsSyncQueueName = "global-admins-sync-queue";
    }
}

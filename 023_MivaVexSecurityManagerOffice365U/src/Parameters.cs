/*
 * Holds the queue name that the users command handler is subscribed to.
 */
namespace MivaVex.SecurityManager.Office365UsersWorker
{
    static class Parameters
    {
        public static string ServiceBusUsersSyncQueueName = "users-sync-queue";
    }
}

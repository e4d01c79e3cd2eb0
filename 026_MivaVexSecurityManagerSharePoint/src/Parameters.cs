/*
 * Holds the queue name that the sync command subscription listens on.
 */
namespace MivaVex.SecurityManager.SharePointWorker
{
    static class Parameters
    {
        public static string ServiceBusSharePointSyncQueueName = "sharepoint-sync-queue";
    }
}

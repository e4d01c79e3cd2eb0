/*
 * Names the Service Bus queue that the detection command handler subscribes to.
 */
namespace MivaVex.SecurityManager.UnusedContentWorker
{
    internal static class Parameters
    {
        public static string ServiceBusUnusedContentSyncQueueName = "unused-content-sync-queue";
    }
}

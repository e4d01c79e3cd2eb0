/*
 * Holds the service bus queue name the autodiscover command subscribes to.
 */
namespace MivaVex.SecurityManager.AutoDiscoverWorker
{
    internal class Parameters
    {
        public static string ServiceBusAutoDiscoverySyncQueueName = "auto-discovery-sync-queue";
    }
}

/*
 * Holds the Service Bus queue names as static strings. The publishers pass them as the target
 * queue when they publish commands, and Startup subscribes its handlers by them.
 */
namespace MivaVex.SecurityManager.TaskMaster
{
    public class Parameters
    {
        public static string ServiceBusUsersSyncQueueName = "users-sync-queue";
        public static string ServiceBusGroupsSyncQueueName = "groups-sync-queue";
        public static string ServiceBusSharePointSyncQueueName = "sharepoint-sync-queue";
        public static string ServiceBusAutoDiscoverySyncQueueName = "auto-discovery-sync-queue";
        public static string ServiceBusGlobalAdminsSyncQueueName = "global-admins-sync-queue";
        public static string ServiceBusUnusedContentSyncQueueName = "unused-content-sync-queue";
        /// <summary>
        /// Startup subscribes all four of its priority command handlers to this one queue.
        /// </summary>
        public static string ServiceBusTaskMasterSyncQueueName = "task-master-sync-queue";
        public static string ApplicationSyncQueueName = "application-sync-queue";
        public static string ServiceBusReportExportQueueName = "report-export-queue";
        public static string BackendSyncQueueName = "backend-sync-queue";
    }
}

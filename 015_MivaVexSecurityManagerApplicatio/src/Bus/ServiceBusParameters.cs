/*
 * Holds the service bus queue names as public static string fields, one per sync area, in the form
 * "<area>-sync-queue".
 */
namespace MivaVex.SecurityManager.Application.Bus
{
    public class ServiceBusParameters
    {
        /// <summary>
        /// These fields are not readonly or const, so any code can reassign a queue name at
        /// runtime, and every reader sees the change.
        /// </summary>
        public static string ServiceBusUsersSyncQueueName = "users-sync-queue";
        public static string ServiceBusGroupsSyncQueueName = "groups-sync-queue";
        public static string ServiceBusSharePointSyncQueueName = "sharepoint-sync-queue";
        public static string ServiceBusAutoDiscoverySyncQueueName = "auto-discovery-sync-queue";
        public static string ServiceBusTaskMasterSyncQueueName = "task-master-sync-queue";
        public static string ServiceBusApplicationSyncQueueName = "application-sync-queue";
        public static string ServiceBusGlobalAdminsSyncQueueName = "global-admins-sync-queue";
        public static string ServiceBusUnusedContentSyncQueueName = "unused-content-sync-queue";
        
    }
}

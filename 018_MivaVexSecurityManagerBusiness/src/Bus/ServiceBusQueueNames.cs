/*
 * Holds queue name strings as static fields, so they are read from the type; the empty instance
 * constructor adds no state and creating an instance changes nothing. Each field is a lowercase,
 * hyphenated queue name, grouped here so sender and receiver can share one spelling.
 */
namespace MivaVex.SecurityManager.Business.Bus
{
    class ServiceBusQueueNames
    {
        public ServiceBusQueueNames()
        {

        }

        public static string ServiceBusUsersSyncQueueName = "users-sync-queue";
        public static string ServiceBusGroupsSyncQueueName = "groups-sync-queue";
        public static string ServiceBusSharePointSyncQueueName = "sharepoint-sync-queue";
        public static string ServiceBusAutoDiscoverySyncQueueName = "auto-discovery-sync-queue";
        public static string ServiceBusGlobalAdminsSyncQueueName = "global-admins-sync-queue";
        public static string ServiceBusUnusedContentSyncQueueName = "unused-content-sync-queue";
        public static string ServiceBusTaskMasterSyncQueueName = "task-master-sync-queue";
        
        public static string ApplicationSyncQueueName = "application-sync-queue";

        public static string ServiceBusReportExportQueueName = "report-export-queue";

        public static string BackendSyncQueueName = "backend-sync-queue";
    }
}

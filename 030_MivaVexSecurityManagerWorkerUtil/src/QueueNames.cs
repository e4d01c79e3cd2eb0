/*
 * Holds one queue name in a public static field that is not readonly.
 */
namespace MivaVex.SecurityManager.WorkerUtils
{
    public class QueueNames
    {
        public static string ApplicationQueue = "application-sync-queue";
    }
}

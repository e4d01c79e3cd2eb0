/*
 * Outcomes of queuing an export, numbered 1–3; the value 0 names no outcome.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum ExportQueueStatusEnum
    {
        Queued = 1,
        AlreadyQueued = 2,
        QueueFull = 3
    }
}

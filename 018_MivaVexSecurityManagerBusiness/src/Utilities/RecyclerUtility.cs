/*
 * Creates scheduled tasks from a start date or deletes them; EmbeddedDbWakeup takes the implicit
 * value 1.
 */
using System;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public interface IScheduledTask
    {
        void CreateTasks(DateTime startDate);
        void DeleteTasks();
    }

    public enum TaskTypeEnum
    {
        Recycler=0,
        EmbeddedDbWakeup
    }
}

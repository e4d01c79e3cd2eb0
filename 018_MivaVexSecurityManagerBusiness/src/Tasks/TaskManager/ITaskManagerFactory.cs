/*
 * Returns the task manager for a given task category.
 */
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Business.Tasks.TaskManager
{
    public interface ITaskManagerFactory
    {
        ITaskManager GetTaskManager(TaskCategoryEnum taskCategory);
    }
}

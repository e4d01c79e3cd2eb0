/*
 * Handles one task category: it expands stored task entries into full DTOs, creates tasks from
 * options and reports whether it is enabled for a tenant.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;

namespace MivaVex.SecurityManager.Business.Tasks.TaskManager
{
    public interface ITaskManager
    {
        Task<IEnumerable<TaskDTO>> GetFullTaskInformation(IEnumerable<TaskEntry> taskEntries);
        Task<BaseTaskCreationResult> CreateTask(BaseTaskCreationOptions taskCreationOptions);

        bool IsEnabled(int tenantId);
    }
}

/*
 * Implements the inactive-content task manager. It builds detailed task objects by joining generic
 * task entries with extra inactive-content rows fetched from the task repository. It also creates
 * new inactive-content tasks from typed creation options and reports whether automation is turned
 * on for a tenant. Every operation goes through the single injected task repository.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations
{
    public class InactiveContentTaskManager: ITaskManager
    {
        private readonly ITaskRepository _taskRepository;

        public InactiveContentTaskManager(ITaskRepository taskRepository)
        {
            _taskRepository = taskRepository;
        }

        public async Task<IEnumerable<TaskDTO>> GetFullTaskInformation(IEnumerable<TaskEntry> taskEntries)
        {
            // The input is materialized once, so it is enumerated a single time for the ID query
            // and again for the projection.
            var tasks = taskEntries.ToList();
            var additionalInfo = await _taskRepository.GetAdditionalInactiveContentTaskData(tasks.Select(t => t.Id));

            // ToDictionary throws if the repository returns two rows with the same TaskId.
            var additionalInfoLookup = additionalInfo.ToDictionary(t => t.TaskId, t => t);

            // Entries that have no additional data row are silently left out. The projection is
            // deferred, so the dictionary lookups run when the caller enumerates the result.
            return tasks
                .Where(en => additionalInfoLookup.Keys.Contains(en.Id))
                .Select(en => new InactiveContentTaskDTO()
                {
                    Id = en.Id,
                    SiteId = additionalInfoLookup[en.Id].SiteId,
                    UserId = en.UserId,
                    CompletedDate = en.CompletedDate,
                    CompletedAction = additionalInfoLookup[en.Id].CompletedAction,
                    CompletedBy = additionalInfoLookup[en.Id].CompletedBy,
                    Status = (Base.Enums.Tasks.TaskStatusEnum)en.Status,
                    RequestedDate = additionalInfoLookup[en.Id].RequestDate,
                    DueDate = additionalInfoLookup[en.Id].DueDate,
                    DaysInactive = DateTimeUtils.GetDaysSinceDate(additionalInfoLookup[en.Id].LastActivity),
                    ResourceDisplayName = additionalInfoLookup[en.Id].ResourceDisplayName
                });
        }

        public async Task<Base.DTO.Tasks.CreationOptions.BaseTaskCreationResult> CreateTask(Base.DTO.Tasks.CreationOptions.BaseTaskCreationOptions taskCreationOptions)
        {
            // Only InactiveContentTaskCreationOptions are accepted, and any other options type,
            // including null, raises ArgumentException.
            if(!(taskCreationOptions is InactiveContentTaskCreationOptions options))
            {
                throw new System.ArgumentException("Invalid options for creating an InactiveContent task");
            }

            // A null SiteIds value is passed through as null rather than as an empty list.
            return new InactiveContentTaskCreationResult(
                    await _taskRepository.CreateInactiveContentTasks(
                        new CreateInactiveContentEntry { TenantId = options.TenantId, RequestDate = options.RequestDate, DueDate = options.DueDate, SiteIds = options.SiteIds?.ToList() }));
        }

        public bool IsEnabled(int tenantId)
        {
            // Blocks on the asynchronous repository call. If no options row exists, the tenant is
            // reported as not enabled.
            var options = _taskRepository.GetInactiveContentAutomationOptions(tenantId).GetAwaiter().GetResult();
            return options?.IsEnabled ?? false;
        }
    }
}

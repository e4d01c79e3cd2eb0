/*
 * Shared base for the task managers of one policy enforcement category. It loads violation info
 * for the given task entries and hands it to the subclass's getFullTaskInformationInternal, which
 * builds the DTOs. It reports the category as enabled when any of the tenant's policies belongs to
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;

namespace MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations.PolicyEnforcementTaskManagers
{
    public abstract class PolicyEnforcementTaskManagerBase : ITaskManager
    {
        private readonly TaskCategoryEnum _taskCategory;
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;

        /// <summary>
        /// This is the one step subclasses supply: turning the loaded violation records into task
        /// DTOs.
        /// </summary>
        protected abstract Task<IEnumerable<TaskDTO>> getFullTaskInformationInternal(IEnumerable<PolicyViolationTaskInfo> policyViolationTasks);

        protected PolicyEnforcementTaskManagerBase(TaskCategoryEnum taskCategory,
            IPolicyEnforcementRepository policyEnforcementRepository)
        {
            _taskCategory = taskCategory;
            _policyEnforcementRepository = policyEnforcementRepository;
        }

        public async Task<IEnumerable<TaskDTO>> GetFullTaskInformation(IEnumerable<TaskEntry> taskEntries)
        {
            var policyViolationTasks = await _policyEnforcementRepository.GetPolicyViolationsTaskInfos(taskEntries.Select(x => x.Id));
            return await getFullTaskInformationInternal(policyViolationTasks);
        }

        public bool IsEnabled(int tenantId)
        {
            // Blocks on the async repository call with GetAwaiter().GetResult(), which rethrows
            // the original exception rather than an AggregateException.
            var policies = _policyEnforcementRepository.GetAllPolicies(tenantId, true).GetAwaiter().GetResult();
            return policies.Any(x => x.Type.BelongsToCategory(_taskCategory));
        }

        public Task<BaseTaskCreationResult> CreateTask(BaseTaskCreationOptions taskCreationOptions)
        {
            // Enforcement tasks cannot be created through this manager, and every call throws
            // NotSupportedException.
            throw new System.NotSupportedException();
        }
    }
}

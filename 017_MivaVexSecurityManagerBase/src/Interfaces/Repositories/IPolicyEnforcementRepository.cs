/*
 * Asynchronous persistence for policies and their violations. It covers reading and editing
 * policies per tenant; creating, delegating and completing violations and their resolver tasks;
 * action logs; ignored resources; site assignments; group owner-count checks; and automated
 * workflow settings. Policy settings travel as PolicyOptions alongside a PolicyTypeEnum, and no
 * member takes a CancellationToken.
 */
namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using MivaVex.SecurityManager.Base.DTO.Settings;
    using MivaVex.SecurityManager.Base.Enums.Policies;
    using MivaVex.SecurityManager.Base.Enums.Tasks;
    using MivaVex.SecurityManager.Base.Policies;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;

    public interface IPolicyEnforcementRepository
    {
        /// <summary>
        /// Returns PolicyInfo entries, whereas GetAllTenantPolicies is narrowed to one policy type
        /// and returns TenantPolicyInfo.
        /// </summary>
        Task<IEnumerable<PolicyInfo>> GetAllPolicies(int tenantId, bool onlyEnabled = false);

        /// <summary>
        /// The tenant's policies of one type, each with its stored type-specific JSON.
        /// </summary>
        Task<IEnumerable<TenantPolicyInfo>> GetAllTenantPolicies(int tenantId, PolicyTypeEnum policyType);

        Task<PolicyInfo> GetPolicyInfo(int policyId);

        Task<IEnumerable<PolicyViolationInfo>> GetAllPolicyViolations(int tenantId, bool onlyActive = false);

        Task<IEnumerable<PolicyViolationResourceInfo>> GetAllPolicyViolationResourceInfo(int tenantId);

        /// <summary>
        /// This overload adds a policy type and a dateFrom/dateTo window; the other form takes only
        /// the tenant id.
        /// </summary>
        Task<IEnumerable<PolicyViolationResourceInfo>> GetAllPolicyViolationResourceInfo(int tenantId, PolicyTypeEnum policyType, DateTime dateFrom, DateTime dateTo);

        Task<IEnumerable<PolicyViolationSummary>> GetPolicyViolationsSummary(int tenantId, IEnumerable<TaskStatusEnum> status);

        Task<PolicyViolationInfo> GetPolicyViolation(int policyViolationId);

        Task<IEnumerable<PolicyViolationResolverInfo>> GetPolicyViolationsTasksResolvers(List<int> policyViolationsIds, bool includeCompletedResolvers = false);

        Task<IEnumerable<PolicyViolationTaskInfo>> GetPolicyViolationsTaskInfos(IEnumerable<int> taskIds);

        /// <summary>
        /// The nullable result allows for a violation with no task for that user.
        /// </summary>
        Task<int?> GetUserTaskForPolicyViolation(int policyViolationId, int userId);

        Task<IEnumerable<PolicyViolationLogEntry>> GetPolicyViolationLogs(int policyViolationId);

        /// <summary>
        /// Ignored resources come back grouped by policy type as lists of int ids, with the current
        /// date supplied by the caller.
        /// </summary>
        Task<Dictionary<PolicyTypeEnum, List<int>>> GetIgnoredPolicyResources(int tenantId, DateTime today);

        /// <summary>
        /// Violations are created as a batch sharing one createdOn timestamp.
        /// </summary>
        Task<IEnumerable<CreatedPolicyViolationResult>> CreatePolicyViolations(int tenantId, IEnumerable<NewPolicyViolationEntry> newPolicyViolationInfos, DateTime createdOn);

        Task<IEnumerable<CreatedPolicyViolationResolverTaskResult>> CreatePolicyViolationTasks(int tenantId, int policyViolationId, NewPolicyViolationTaskInfo tasksInfo);

        /// <summary>
        /// Besides the completer and time, the caller picks the status given to active resolvers;
        /// the comment is optional and defaults to null.
        /// </summary>
        Task CompletePolicyViolation(int policyViolationId, int completedById, TaskStatusEnum newStatusOfActiveResolvers, DateTime completedOn, string comment = null);

        Task CompletePolicyViolationUserTask(int tenantId, int policyViolationId, int userId, DateTime completedOn);

        /// <summary>
        /// Delegation takes an update for the violation plus new task info, and returns resolver
        /// task results of the same type as CreatePolicyViolationTasks.
        /// </summary>
        Task<IEnumerable<CreatedPolicyViolationResolverTaskResult>> DelegatePolicyViolation(int tenantId, int policyViolationId, PolicyViolationUpdateInfo policyViolationInfo, NewPolicyViolationTaskInfo delegatorTaskInfos, DateTime delegatedOn);

        Task CreatePolicy(int tenantId, PolicyTypeEnum policyType, PolicyOptions options);

        /// <summary>
        /// Update carries an isEnabled flag with the new options; CreatePolicy has no such flag.
        /// </summary>
        Task UpdatePolicy(int policyId, PolicyTypeEnum policyType, bool isEnabled, PolicyOptions newOptions);

        Task DeletePolicy(int policyId);

        Task CreatePolicyViolationActionLog(NewPolicyViolationActionLogInfo logInfo);

        /// <summary>
        /// One call can remove policy types and add policy ids across several sites.
        /// </summary>
        Task UpdatePoliciesOnSites(List<int> siteIds, List<PolicyTypeEnum> policyTypesToRemove, List<int> policiesToAdd);

        Task InsertOrUpdateIgnoredPolicy(int tenantId, PolicyTypeEnum policyType, int resourceId, DateTime ignoreUntilDate);

        /// <summary>
        /// Both owner-count bounds are nullable, so either side of the range can be left open.
        /// </summary>
        Task<IEnumerable<GroupThatViolatesOwnersCount>> GetGroupsThatViolateSpecifiedOwnerCount(IEnumerable<int> siteIds, int? minOwnersCount, int? maxOwnersCount);

        Task<IEnumerable<GroupThatViolatesOwnersCount>> GetOrphanedGroups(IEnumerable<int> siteIds);

        Task<AutomatedWorkflowSettingsDTO> GetAutomatedWorkflowSettings(int tenantId);

        Task InsertOrUpdateAutomatedWorkflowSettings(int tenantId, AutomatedWorkflowSettingsDTO automatedWorkflowSettings);
    }
}

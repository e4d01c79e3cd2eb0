/*
 * Builds full task DTOs for policy violations whose resource is a user principal.
 * getFullTaskInformationInternal loads all referenced principals in one repository call, keyed by
 * PrincipalID. It then hands each violation and its principal to the subclass's createTask,
 * keeping the input order.
 */
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations.PolicyEnforcementTaskManagers
{
    public abstract class UserPolicyEnforcementTaskManagerBase : PolicyEnforcementTaskManagerBase
    {
        #region Variables

        private readonly IPrincipalRepository _principalRepository;

        #endregion Variables




        #region Constructors

        ///<inheritdoc/>
        protected UserPolicyEnforcementTaskManagerBase(TaskCategoryEnum taskCategory, IPolicyEnforcementRepository policyEnforcementRepository, IPrincipalRepository principalRepository)
            : base(taskCategory, policyEnforcementRepository)
        {
            _principalRepository = principalRepository;
        }

        #endregion Constructors




        ///<inheritdoc/>
        protected override async Task<IEnumerable<TaskDTO>> getFullTaskInformationInternal(IEnumerable<PolicyViolationTaskInfo> policyViolationTasks)
        {
            // The tenant comes from the first item, so all violations in one call are expected to
            // share a tenant. First throws InvalidOperationException on an empty sequence.
            int tenantId = policyViolationTasks.First().TenantId;

            #region Load users

            IEnumerable<int> principalIds = policyViolationTasks.Select(x => x.ResourceId);
            Dictionary<int, PrincipalInfo> usersDict = await getPrincipals(tenantId, principalIds);

            #endregion Load users



            List<TaskDTO> tasks = new List<TaskDTO>();

            foreach (PolicyViolationTaskInfo policyViolationTask in policyViolationTasks)
            {
                #region Get user

                // The Dictionary indexer throws KeyNotFoundException when the repository returned
                // no principal for this ResourceId.
                PrincipalInfo user = usersDict[policyViolationTask.ResourceId];

                if (user == null)
                    throw new Exception($"Could not find user (id: {policyViolationTask.ResourceId}) " +
                        $"for the policy violation (id: {policyViolationTask.PolicyViolationId}).");

                #endregion Get user



                // Compose result
                TaskDTO task = createTask(policyViolationTask, user);
                tasks.Add(task);
            }


            return tasks;
        }


        /// <summary>
        /// Subclasses turn one violation and its loaded user into a task.
        /// </summary>
        protected abstract TaskDTO createTask(PolicyViolationTaskInfo policyViolationTaskInfo, PrincipalInfo principalInfo);

        /// <summary>
        /// Duplicate ids are removed before the query, so several violations on one user cost one
        /// lookup. ToDictionary throws ArgumentException if the result holds two principals with
        /// the same PrincipalID.
        /// </summary>
        protected async Task<Dictionary<int, PrincipalInfo>> getPrincipals(int tenantId, IEnumerable<int> principalIds)
        {
            IReadOnlyCollection<PrincipalInfo> principals = await _principalRepository.GetAllPrincipals(tenantId, principalIds.Distinct().ToList(), System.Threading.CancellationToken.None);

            return principals.ToDictionary(x => x.PrincipalID, x => x);
        }

    }
}

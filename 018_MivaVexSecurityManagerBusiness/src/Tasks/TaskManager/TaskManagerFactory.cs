/*
 * Maps a task category to a freshly built ITaskManager. It holds every repository, service and
 * mapper that the supported managers need and hands each manager only the ones its constructor
 * takes. Callers get a new instance on every call, and no manager is cached or shared between
 * calls.
 */
using AutoMapper;

using MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations;
using MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations.PolicyEnforcementTaskManagers;

using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Enums.Tasks;

namespace MivaVex.SecurityManager.Business.Tasks.TaskManager
{
    /// <summary>
    /// Four categories are handled: permissions review, inactive content, external-user expiration
    /// policy and ownership policy.
    /// </summary>
    public class TaskManagerFactory : ITaskManagerFactory
    {
        private readonly ITaskRepository _taskRepository;
        private readonly IPointRolesService _pointRolesService;
        private readonly ISitesRepository _sitesRepository;
        private readonly IPermissionsReviewPolicyRepository _permissionsReviewPolicyRepository;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        private readonly IMapper _mapper;

        public TaskManagerFactory(ITaskRepository taskRepository, IPointRolesService pointRolesService, ISitesRepository sitesRepository, IPermissionsReviewPolicyRepository permissionsReviewPolicyRepository, IPrincipalRepository principalRepository, IPolicyEnforcementRepository policyEnforcementRepository, IMapper mapper)
        {
            _taskRepository = taskRepository;
            _pointRolesService = pointRolesService;
            _sitesRepository = sitesRepository;
            _permissionsReviewPolicyRepository = permissionsReviewPolicyRepository;
            _principalRepository = principalRepository;
            _policyEnforcementRepository = policyEnforcementRepository;
            _mapper = mapper;
        }

        /// <summary>
        /// Any category outside the four handled cases throws ArgumentException instead of
        /// returning null, so adding a category requires a new case here.
        /// </summary>
        public ITaskManager GetTaskManager(TaskCategoryEnum taskCategory)
        {
            switch (taskCategory)
            {
                case TaskCategoryEnum.PermissionsReview:
                    return new PermissionsReviewTaskManager(_taskRepository, _pointRolesService, _permissionsReviewPolicyRepository);
                case TaskCategoryEnum.InactiveContent:
                    // The inactive-content manager needs only the task repository, and the other
                    // injected dependencies go unused for this category.
                    return new InactiveContentTaskManager(_taskRepository);
                case TaskCategoryEnum.PolicyExternalUsersExpiration:
                    // The two policy managers share the policy enforcement repository and the
                    // mapper. External-user expiration also gets the principal repository, while
                    // ownership gets the sites repository instead.
                    return new PolicyExternalUsersExpirationTaskManager(_policyEnforcementRepository, _principalRepository, _mapper);
                case TaskCategoryEnum.PolicyOwnership:
                    return new PolicyOwnershipTaskManager(_policyEnforcementRepository, _sitesRepository, _mapper);
                default:
                    throw new System.ArgumentException($"TaskManager not supported for {taskCategory}. You need to provide the basic implementation.");
            }
        }
    }
}

/*
 * Deletes the user named by a policy violation through the user management component, running the
 * call under the progress notifier as a user-delete job. The violation's resource id becomes the
 * only entry in a user id DTO, along with the tenant and URL from the action. A new user
 * management instance is created on each call from the caller's authentication context and the
 * stored principal repository. The permission check this class overrides returns false for every
 * resource.
 */
namespace MivaVex.SecurityManager.Business.Policies.Actions
{
    using System.Threading.Tasks;

    using MivaVex.SecurityManager.Base.DTO.Lifecycle;
    using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
    using MivaVex.SecurityManager.Base.DTO.Users;
    using MivaVex.SecurityManager.Base.Enums;
    using MivaVex.SecurityManager.Base.Interfaces;
    using MivaVex.SecurityManager.Base.Interfaces.Repositories;
    using MivaVex.SecurityManager.Base.Policies;
    using MivaVex.SecurityManager.Business.Policies.Interfaces;
    using MivaVex.SecurityManager.Business.User;
    using MivaVex.SecurityManager.SPO.Authentication;


    internal class DeleteUserFromAadPolicyActionManager : PolicyActionManagerBase<PolicyBaseActionDTO>
    {
        /// <summary>
        /// Passed to each UserManagement instance the action creates, so all deletions share one
        /// repository.
        /// </summary>
        private readonly IPrincipalRepository _principalRepository;

        public DeleteUserFromAadPolicyActionManager(
                                            PolicyActionParameters actionParams,
                                            IPointSecurityContextFactory pointSecurityContextFactory,
                                            IPolicyEnforcementRepository policyEnforcementRepository,
                                            IPolicyActionProgressNotifierService policyActionProgressNotifierService,
                                            IPrincipalRepository principalRepository
                                        ) : base(actionParams, pointSecurityContextFactory, policyEnforcementRepository, policyActionProgressNotifierService)
        {
            _principalRepository = principalRepository;
        }

        /// <summary>
        /// The notifier's task is returned directly, so a caller awaiting this method waits for the
        /// delete and sees any exception it throws.
        /// </summary>
        protected override Task executeInternalAction(PolicyBaseActionDTO actionInfo, PolicyViolationInfo policyViolationInfo, IPointSecurityContext actionContext, IPointAuthenticationContext authContext)
        {
            var userManagement = new UserManagement(authContext, _principalRepository);
            var mappedAction = mapActionInfoToDTO(actionInfo, policyViolationInfo);

            return _policyActionProgressNotifierService.ExecuteAction(mappedAction,
                createProgressNotifierInitialState(ProgressJobTypeEnum.UserDelete, actionInfo),
                userManagement.DeleteUsers);
        }

        /// <summary>
        /// Answers false for every action and violation without any lookup; the security context
        /// argument is not used.
        /// </summary>
        protected override Task<bool> userHasPermissionsForResource(PolicyBaseActionDTO actionInfo, PolicyViolationInfo policyViolationInfo, Base.Interfaces.IPointSecurityContext pointUserSecurityContext)
        {
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        /// Builds the delete request for one user: the violation's resource id is the only user id,
        /// and the tenant and URL come from the action.
        /// </summary>
        private UserIdsDTO mapActionInfoToDTO(PolicyBaseActionDTO actionInfo, PolicyViolationInfo policyViolationInfo)
        {
            var mappedAction = new UserIdsDTO();
            mappedAction.UserIds = new[] { policyViolationInfo.ResourceId };
            mappedAction.TenantId = actionInfo.TenantId;
            mappedAction.Url = actionInfo.Url;

            return mappedAction;
        }
    }

}

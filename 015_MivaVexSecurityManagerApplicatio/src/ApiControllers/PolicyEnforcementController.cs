/*
 * Exposes HTTP endpoints under the policy-enforcement prefix that pass each request to injected
 * policy services and return 200 OK, with a body only where a service returns data. Each action
 * first awaits a new SynchronizationContextRemover and then makes its service calls in sequence.
 * Policy definitions and automated-workflow settings go to the enforcement service, and violation
 * details go to the violation service. User responses to a violation take one of two paths: some
 * run through an action manager built by the factory and are then checked for compliance, while
 * others go straight to the action service. The controller holds no state beyond the six services
 * set in its constructor.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base.DTO.Policies;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Settings.AutomatedWorkflows;
using MivaVex.SecurityManager.Base.DTO.Tasks.Policy;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Policies.Actions;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    /// <summary>
    /// Every route is relative to the policy-enforcement prefix, so GET policy-enforcement/42
    /// reaches GetAllPolicies with tenantId 42. LicenseStatus sits on the class rather than on
    /// single actions.
    /// </summary>
    [LicenseStatus]
    [RoutePrefix("policy-enforcement")]
    public class PolicyEnforcementController : ApiController
    {
        /// <summary>
        /// These services are assigned once in the constructor and only read afterwards, so no
        /// per-request data is kept in fields.
        /// </summary>
        private readonly IPolicyEnforcementService _policyEnforcementService;
        private readonly IPolicyActionManagerFactory _policyActionManagerFactory;
        private readonly IPolicyActionService _policyActionService;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly IUserActionHelper _userActionHelper;
        private readonly IPolicyViolationService _policyViolationService;

        public PolicyEnforcementController(IPolicyEnforcementService policyEnforcementService,
            IPolicyActionManagerFactory policyActionManagerFactory,
            IPointSecurityContextFactory pointSecurityContextFactory,
            IUserActionHelper userActionHelper,
            IPolicyActionService policyActionService,
            IPolicyViolationService policyViolationService)
        {
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _userActionHelper = userActionHelper;
            _policyEnforcementService = policyEnforcementService;
            _policyActionManagerFactory = policyActionManagerFactory;
            _policyActionService = policyActionService;
            _policyViolationService = policyViolationService;
        }

        /// <summary>
        /// The tenant comes from the route. The service is called with a fixed false second
        /// argument, and whatever it returns is serialized as the body.
        /// </summary>
        [HttpGet]
        [OnlyGAPolicy]
        [Route("{tenantId}")]
        public async Task<IHttpActionResult> GetAllPolicies(int tenantId)
        {
            await new SynchronizationContextRemover();
            var allPolicies = await _policyEnforcementService.GetAllPolicies(tenantId, false);
            return Ok(allPolicies);
        }

        /// <summary>
        /// Options are looked up by policy id alone, so no tenant id appears in this route.
        /// AllowAnyTenantUser is set here on top of the class-level attribute.
        /// </summary>
        [HttpGet]
        [Route("{policyId}/options")]
        [AllowAnyTenantUser]
        public async Task<IHttpActionResult> GetPolicyOptions(int policyId)
        {
            await new SynchronizationContextRemover();
            var allPolicies = await _policyEnforcementService.GetPolicyOptions(policyId);
            return Ok(allPolicies);
        }

        /// <summary>
        /// The type segment binds to PolicyTypeEnum from its name or numeric value. The JSON body
        /// stays an untyped JObject and is passed to the service as received. No body is returned,
        /// so a failure reaches the caller only as an exception from CreatePolicy.
        /// </summary>
        [HttpPost]
        [Route("tenant/{tenantId}/policy/type/{type}")]
        public async Task<IHttpActionResult> CreatePolicyOptions(int tenantId, PolicyTypeEnum type, JObject options)
        {
            await new SynchronizationContextRemover();
            await _policyEnforcementService.CreatePolicy(tenantId, type, options);
            return Ok();
        }

        /// <summary>
        /// Binding works as in create, with the policy id added. Tenant, policy and type are passed
        /// separately, and this method does not check them against each other.
        /// </summary>
        [HttpPut]
        [Route("tenant/{tenantId}/policy/{policyId}/type/{type}")]
        public async Task<IHttpActionResult> UpdatePolicyOptions(int tenantId, int policyId, PolicyTypeEnum type, JObject options)
        {
            await new SynchronizationContextRemover();
            await _policyEnforcementService.UpdatePolicy(tenantId, policyId, type, options);
            return Ok();
        }

        /// <summary>
        /// Only the policy id from the route is used; no tenant is supplied.
        /// </summary>
        [HttpDelete]
        [Route("policy/{policyId}")]
        public async Task<IHttpActionResult> DeletePolicy(int policyId)
        {
            await new SynchronizationContextRemover();
            await _policyEnforcementService.DeletePolicy(policyId);
            return Ok();
        }

        /// <summary>
        /// Builds a security context from the request principal and hands it, the user action
        /// helper and the body DTO to the service. Ok is returned as soon as that call returns.
        /// </summary>
        [HttpPost]
        [Route("update-policies")]
        [OnlyGAPolicy]
        public async Task<IHttpActionResult> UpdatePoliciesOnSites(UpdatePoliciesDto updatePoliciesDTO, [FromAccessToken]IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            _policyEnforcementService.UpdatePoliciesOnSites(updatePoliciesDTO, securityContext,_userActionHelper);

            return Ok();
        }

        /// <summary>
        /// Both ids come from the route, and a security context built from the current principal is
        /// passed along with them.
        /// </summary>
        [HttpGet]
        [Route("tenant/{tenantId}/policy-violation/{policyViolationId}")]
        public async Task<IHttpActionResult> GetPolicyViolationTaskDetailsInfo(int tenantId, int policyViolationId)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            var info = await _policyViolationService.GetPolicyViolationTaskDetails(tenantId, policyViolationId, securityContext);

            return Ok(info);
        }

        /// <summary>
        /// Order matters here. The factory's group-owners manager runs the change first, and the
        /// compliance check on the same DTO starts only after that completes. If the action throws,
        /// the check is skipped and the exception propagates.
        /// </summary>
        [HttpPost]
        [Route("change-group-ownership")]
        public async Task<IHttpActionResult> ChangeGroupOwnership([FromBody]GroupOwnersChangedPolicyActionDTO changeOwnersDto, [FromAccessToken]IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var actionParams = new PolicyActionParameters(this.User, authenticationContext);

            await _policyActionManagerFactory.CreateGroupOwnersPolicyActionManager(actionParams)
                                                .ExecuteUserAction(changeOwnersDto);

            await _policyActionService.CheckIfPolicyCompliantAndComplete(this.User, changeOwnersDto);
            return Ok();
        }

        /// <summary>
        /// Follows the same two-step flow as ChangeGroupOwnership with the archive-site manager:
        /// run the action, then check compliance.
        /// </summary>
        [HttpPost]
        [Route("archive-site")]
        public async Task<IHttpActionResult> ArchiveSite([FromBody]PolicyBaseActionDTO archiveSiteDto, [FromAccessToken]IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var actionParams = new PolicyActionParameters(this.User, authenticationContext);

            await _policyActionManagerFactory.CreateArchiveSitePolicyActionManager(actionParams)
                                                .ExecuteUserAction(archiveSiteDto);

            await _policyActionService.CheckIfPolicyCompliantAndComplete(this.User, archiveSiteDto);
            return Ok();
        }

        /// <summary>
        /// Follows the same flow with the delete-site manager. Archive, delete-site and delete-user
        /// share one DTO type, so only the route decides which manager runs.
        /// </summary>
        [HttpPost]
        [Route("delete-site")]
        public async Task<IHttpActionResult> DeleteSite([FromBody]PolicyBaseActionDTO deleteSiteDto, [FromAccessToken]IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var actionParams = new PolicyActionParameters(User, authenticationContext);

            await _policyActionManagerFactory.CreateDeleteSitePolicyActionManager(actionParams)
                                                .ExecuteUserAction(deleteSiteDto);

            await _policyActionService.CheckIfPolicyCompliantAndComplete(this.User, deleteSiteDto);
            return Ok();
        }

        /// <summary>
        /// Follows the same flow with the manager from CreateDeleteUserFromAadPolicyActionManager.
        /// </summary>
        [HttpPost]
        [Route("delete-user")]
        public async Task<IHttpActionResult> DeleteUser([FromBody]PolicyBaseActionDTO deleteUserDto, [FromAccessToken]IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var actionParams = new PolicyActionParameters(this.User, authenticationContext);

            await _policyActionManagerFactory.CreateDeleteUserFromAadPolicyActionManager(actionParams)
                                                .ExecuteUserAction(deleteUserDto);

            await _policyActionService.CheckIfPolicyCompliantAndComplete(this.User, deleteUserDto);
            return Ok();
        }

        /// <summary>
        /// Unlike the routes above, this takes no access token and no action manager. The action
        /// service receives the principal and DTO directly, and no separate compliance check
        /// follows.
        /// </summary>
        [HttpPost]
        [Route("ignore-policy-violation")]
        public async Task<IHttpActionResult> IgnorePolicyViolation([FromBody]PolicyBaseActionDTO ignorePolicyViolationDto)
        {
            await new SynchronizationContextRemover();
            await _policyActionService.IgnorePolicyViolation(User, ignorePolicyViolationDto);
            return Ok();
        }

        /// <summary>
        /// Also goes straight to the action service with the principal and body DTO, with no
        /// compliance step.
        /// </summary>
        [HttpPost]
        [Route("stay-group-owner")]
        public async Task<IHttpActionResult> WantToStayGroupOwner([FromBody]PolicyBaseActionDTO stayGroupOwnerDto)
        {
            await new SynchronizationContextRemover();
            await _policyActionService.StayGroupOwner(User, stayGroupOwnerDto);
            return Ok();
        }

        /// <summary>
        /// Votes arrive in their own DTO type and are forwarded with the current principal.
        /// </summary>
        [HttpPost]
        [Route("vote-orphaned-groups-and-teams")]
        public async Task<IHttpActionResult> VoteOrphanedGroupsAndTeams([FromBody]OrphanedPolicyVoteActionDTO voteActionDto)
        {
            await new SynchronizationContextRemover();
            await _policyActionService.VoteOrphanedGroupsAndTeams(User, voteActionDto);
            return Ok();
        }

        [OnlyGAPolicy]
        [HttpGet]
        [Route("settings/{tenantId}")]
        public async Task<IHttpActionResult> GetAutomatedWorkflowsSettings(int tenantId)
        {
            await new SynchronizationContextRemover();
            var settings = await _policyEnforcementService.GetAutomatedWorkflowSettings(tenantId);
            return Ok(settings);
        }

        /// <summary>
        /// The service decides between insert and update. The controller only forwards the route
        /// tenant and body DTO, then returns an empty 200.
        /// </summary>
        [OnlyGAPolicy]
        [HttpPost]
        [Route("settings/{tenantId}")]
        public async Task<IHttpActionResult> InsertOrUpdateAutomatedWorkflowsSettings(int tenantId, AutomatedWorkflowSettingsDTO newSettings)
        {
            await new SynchronizationContextRemover();
            await _policyEnforcementService.InsertOrUpdateAutomatedWorkflowSettings(tenantId, newSettings);
            return Ok();
        }

        /// <summary>
        /// Unlike the two settings routes above, this precheck read carries no OnlyGAPolicy
        /// attribute.
        /// </summary>
        [HttpGet]
        [Route("precheck-settings/{tenantId}")]
        public async Task<IHttpActionResult> GetAutomatedWorkflowsPrecheckSettings(int tenantId)
        {
            await new SynchronizationContextRemover();
            var settings = await _policyEnforcementService.GetAutomatedWorkflowPrecheckSettings(tenantId);
            return Ok(settings);
        }
    }
}

/*
 * Exposes HTTP endpoints for managing permissions-review policies, reviewer assignments and
 * permissions-review settings for the caller's tenant. Every action first awaits a
 * SynchronizationContextRemover, then resolves the calling user through getCurrentUserInfo, which
 * maps the token's tenant GUID to a database tenant id and loads the user. Policy and reviewer
 * changes go through IUserActionHelper.ExecuteActionWithResult. Each such call passes an action
 * DTO, a ProgressNotifierInitialState (tenant, job type, URL and a security context) and the
 * matching IPermissionsReviewPolicyService method as the delegate. Reads and the bulk disable call
 * the policy or settings service directly, and a settings update is followed by a
 * SettingsUpdateCommand on the backend sync queue.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Repository;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.TaskMaster;
using System.Collections.Generic;
using MivaVex.SecurityManager.Application.Bus;
using MivaVex.SecurityManager.Base.DTO.Tasks.Policy;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.SPO;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    /// <summary>
    /// LicenseStatus is applied at class level and so covers every action, while OnlyGAPolicy is
    /// placed on each action individually, so a new action added without it would not carry that
    /// attribute.
    /// </summary>
    [LicenseStatus]
    [RoutePrefix("permissions-review")]
    public class PermissionsReviewController : ApiController
    {
        /// <summary>
        /// Used twice per write request: once inside getCurrentUserInfo, and again to build the
        /// security context handed to the progress notifier.
        /// </summary>
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly IPermissionsReviewPolicyService _permissionsReviewPolicyService;
        private readonly ITenantService _tenantService;
        private readonly IUserActionHelper _userActionHelper;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Used only by UpdateSettings to publish the sync command.
        /// </summary>
        private readonly ICommandBus _bus;

        /// <summary>
        /// None of the injected services is null-checked, so a null one fails only when an action
        /// first uses it.
        /// </summary>
        public PermissionsReviewController(IPointSecurityContextFactory pointSecurityContextFactory,
            IPermissionsReviewPolicyService permissionsReviewPolicyService,
            ITenantService tenantService, IUserActionHelper userActionHelper, ISettingsService settingsService,
            ICommandBus bus)
        {
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _permissionsReviewPolicyService = permissionsReviewPolicyService;
            _tenantService = tenantService;
            _userActionHelper = userActionHelper;
            _settingsService = settingsService;
            _bus = bus;
        }

        [HttpPost]
        [OnlyGAPolicy]
        [Route("policy")]
        public async Task<IHttpActionResult> CreatePermissionsReviewPolicy(PermissionsReviewPolicyDto data, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            // Only the user is kept; the security context returned as Item2 is discarded, and a
            // new one is created below for the notifier.
            UserDto currentUser = getCurrentUserInfo(authenticationContext).Item1;

            // Because the call is awaited, Ok is returned only after the returned task completes,
            // and any exception it throws propagates instead of producing a 200 response.
            await _userActionHelper.ExecuteActionWithResult(new CreateEditPolicyActionDto { TenantId = currentUser.TenantId, CreatedOrEditedById = currentUser.Id, Data = data },
                new Base.Notifier.ProgressNotifierInitialState(currentUser.TenantId, ProgressJobTypeEnum.CreatePermissionsReviewPolicy, data.Url, _pointSecurityContextFactory.CreateSecurityContext(User)), _permissionsReviewPolicyService.CreateNewPermissionsReviewPolicy);

            return Ok();
        }

        [HttpPut]
        [OnlyGAPolicy]
        [Route("policy/{policyId}")]
        public async Task<IHttpActionResult> UpdatePermissionsReviewPolicy(int policyId, PermissionsReviewPolicyDto data, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            UserDto currentUser = getCurrentUserInfo(authenticationContext).Item1;

            // The route id overrides any DatabaseId sent in the body, so a body id of 5 posted to
            // policy/9 makes the DTO carry 9.
            data.DatabaseId = policyId;

            // Same flow as create, but with the edit job type and the update service method.
            await _userActionHelper.ExecuteActionWithResult(new CreateEditPolicyActionDto { TenantId = currentUser.TenantId, CreatedOrEditedById = currentUser.Id, Data = data },
                new Base.Notifier.ProgressNotifierInitialState(currentUser.TenantId, ProgressJobTypeEnum.EditPermissionsReviewPolicy, data.Url, _pointSecurityContextFactory.CreateSecurityContext(User)), _permissionsReviewPolicyService.UpdatePermissionsReviewPolicy);

            return Ok();
        }

        [HttpPost]
        [OnlyGAPolicy]
        [Route("delete-permissions-review-policy")]
        public async Task<IHttpActionResult> DeletePermissionsReviewPolicies(MultiplePermissionReviewPoliciesDTO policiesDTO, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            UserDto currentUser = getCurrentUserInfo(authenticationContext).Item1;

            // Unlike the create, edit and state-change DTOs, the delete DTO carries only the
            // tenant and the posted policy ids, not the acting user's id.
            await _userActionHelper.ExecuteActionWithResult(new DeletePolicyActionDto { TenantId = currentUser.TenantId, DeletedPolicyIds = policiesDTO.DatabaseIds },
                new Base.Notifier.ProgressNotifierInitialState(currentUser.TenantId, ProgressJobTypeEnum.DeletePermissionsReviewPolicy, policiesDTO.Url, _pointSecurityContextFactory.CreateSecurityContext(User)), _permissionsReviewPolicyService.DeletePermissionsReviewPolicies);

            return Ok();
        }

        [HttpPost]
        [OnlyGAPolicy]
        [Route("enable-permissions-review-policy")]
        public async Task<IHttpActionResult> EnablePermissionsReviewPolicies(MultiplePermissionReviewPoliciesDTO policiesDTO, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            UserDto currentUser = getCurrentUserInfo(authenticationContext).Item1;

            // Enable and disable share SetPermissionsReviewPoliciesState; only IsEnabled (true
            // here) and the progress job type differ.
            await _userActionHelper.ExecuteActionWithResult(new ChangePoliciesStateDTO { TenantId = currentUser.TenantId, EditedById = currentUser.Id, PolicyIds = policiesDTO.DatabaseIds, IsEnabled = true }, new Base.Notifier.ProgressNotifierInitialState(currentUser.TenantId, ProgressJobTypeEnum.EnablePermissionsReviewPolicy, policiesDTO.Url, _pointSecurityContextFactory.CreateSecurityContext(User)), _permissionsReviewPolicyService.SetPermissionsReviewPoliciesState);

            return Ok();
        }

        [HttpPost]
        [OnlyGAPolicy]
        [Route("disable-permissions-review-policy")]
        public async Task<IHttpActionResult> DisablePermissionsReviewPolicies(MultiplePermissionReviewPoliciesDTO policiesDTO, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            UserDto currentUser = getCurrentUserInfo(authenticationContext).Item1;

            // IsEnabled = false and the job type are the only differences from
            // EnablePermissionsReviewPolicies.
            await _userActionHelper.ExecuteActionWithResult(new ChangePoliciesStateDTO { TenantId = currentUser.TenantId, EditedById = currentUser.Id, PolicyIds = policiesDTO.DatabaseIds, IsEnabled = false }, new Base.Notifier.ProgressNotifierInitialState(currentUser.TenantId, ProgressJobTypeEnum.DisablePermissionsReviewPolicy, policiesDTO.Url, _pointSecurityContextFactory.CreateSecurityContext(User)), _permissionsReviewPolicyService.SetPermissionsReviewPoliciesState);

            return Ok();
        }

        [HttpPost]
        [OnlyGAPolicy]
        [Route("disable-user-as-reviewer-on-site")]
        public async Task<IHttpActionResult> DisableUserAsReviewerOnSite(ChangeUsersAsReviewersActionDTO usersAsReviewers, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            UserDto currentUser = getCurrentUserInfo(authenticationContext).Item1;

            // The posted DTO is passed through unchanged; the current user's tenant is used only
            // for the notifier and is not written into the DTO.
            await _userActionHelper.ExecuteActionWithResult(usersAsReviewers, new Base.Notifier.ProgressNotifierInitialState(currentUser.TenantId, ProgressJobTypeEnum.DisableUserAsReviewerOnSite, usersAsReviewers.Url, _pointSecurityContextFactory.CreateSecurityContext(User)), _permissionsReviewPolicyService.DisableUsersAsReviewersOnSite);

            return Ok();
        }

        [HttpPost]
        [OnlyGAPolicy]
        [Route("enable-user-as-reviewer-on-site")]
        public async Task<IHttpActionResult> EnableUserAsReviewerOnSite(ChangeUsersAsReviewersActionDTO usersAsReviewers, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            UserDto currentUser = getCurrentUserInfo(authenticationContext).Item1;

            // Mirror of DisableUserAsReviewerOnSite, routed to EnableUsersAsReviewersOnSite with
            // its own job type.
            await _userActionHelper.ExecuteActionWithResult(usersAsReviewers, new Base.Notifier.ProgressNotifierInitialState(currentUser.TenantId, ProgressJobTypeEnum.EnableUserAsReviewerOnSite, usersAsReviewers.Url, _pointSecurityContextFactory.CreateSecurityContext(User)), _permissionsReviewPolicyService.EnableUsersAsReviewersOnSite);

            return Ok();
        }

        [HttpPost]
        [OnlyGAPolicy]
        [Route("disable-all-permissions-review-policy-states")]
        public async Task<IHttpActionResult> DisablePermissionsReviewPolicies([FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            UserDto currentUser = getCurrentUserInfo(authenticationContext).Item1;

            await _permissionsReviewPolicyService.DisableAllPermissionReviewPoliciesStates(currentUser.TenantId, currentUser.Id);

            return Ok();
        }

        [HttpGet]
        [OnlyGAPolicy]
        [Route("policies")]
        public async Task<IHttpActionResult> GetAllPermissionsReviewPolicies([FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            UserDto currentUser = getCurrentUserInfo(authenticationContext).Item1;

            // The tenant id always comes from the resolved user, never from request data.
            IEnumerable<PermissionsReviewPoliciesDTO> policiesWithSummary =
                await _permissionsReviewPolicyService.GetPermissionsReviewPolicies(
                    currentUser.TenantId);

            return Ok(policiesWithSummary);
        }

        [HttpGet]
        [OnlyGAPolicy]
        [Route("settings-summary")]
        public async Task<IHttpActionResult> GetPermissionsReviewSettingsSummary([FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            UserDto currentUser = getCurrentUserInfo(authenticationContext).Item1;

            PermissionsReviewSummaryDTO settingsSummaryDTO =
                await _permissionsReviewPolicyService.GetPermissionsReviewSettingsSummary(
                    currentUser.TenantId);
            return Ok(settingsSummaryDTO);
        }

        /// <summary>
        /// Resolves the caller by mapping the access token's tenant GUID to its database id through
        /// the cached tenant info. The user is then looked up in that tenant through a fresh
        /// security context built from the request principal. A plain Exception, not an HTTP error
        /// result, is thrown when no user is found, so callers never receive a null user.
        /// </summary>
        private (UserDto, IPointSecurityContext) getCurrentUserInfo(IPointAuthenticationContext authenticationContext)
        {
            Guid tenantGuid = authenticationContext.TenantGuid;
            var tenantId = _tenantService.GetTenantCachedInfo(tenantGuid).DatabaseId;

            var pointSecurityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            var currentUser = pointSecurityContext.GetUser(tenantId);

            if (currentUser == null)
            {
                throw new Exception("User not found");
            }

            return (currentUser, pointSecurityContext);
        }


        [HttpGet]
        [OnlyGAPolicy]
        [Route("settings")]
        public async Task<IHttpActionResult> GetSettings([FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            UserDto currentUser = getCurrentUserInfo(authenticationContext).Item1;

            // Settings are read only for the caller's tenant.
            var result = await _settingsService.GetPermissionsReviewSettings(currentUser.TenantId);

            return Ok(result);
        }


        [HttpPost]
        [OnlyGAPolicy]
        [Route("settings")]
        public async Task<IHttpActionResult> UpdateSettings([FromBody] PermissionsReviewSettingsDTO settings, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            UserDto currentUser = getCurrentUserInfo(authenticationContext).Item1;

            // Saving completes before publishing, so if the update throws, no sync command is
            // sent.
            await _settingsService.UpdatePermissionsReviewSettings(currentUser.TenantId, settings);

            // The false flag separates this permissions-review settings change from the
            // point-security changes that PointSecurityController publishes with true.
            await _bus.Publish(new SettingsUpdateCommand(pointSecuritySettingsUpdated: false), Parameters.BackendSyncQueueName);

            return Ok();
        }
    }
}

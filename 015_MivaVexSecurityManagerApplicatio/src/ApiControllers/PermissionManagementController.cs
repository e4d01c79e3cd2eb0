/*
 * Exposes SharePoint permission-management operations as Web API endpoints under the
 * "security-permissions" prefix. The two read-only GET endpoints (roles and groups, group members)
 * await a service and return its result in a 200 response. Every POST endpoint follows one
 * pattern: build a security context from the request's User, build a worker bound to that context
 * and the caller's access token, then pass the DTO, a ProgressNotifierInitialState (tenant, job
 * type, URL, security context) and a callback to _userActionHelper.ExecuteAction. ExecuteAction is
 * not awaited and the endpoint then returns a bare 200, so the response never carries the action's
 * outcome. Workers and security contexts are built per request; only the injected dependencies are
 * shared.
 */
using AutoMapper;
using Microsoft.Graph;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Application.DTOs;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Permissions;
using MivaVex.SecurityManager.Base.DTO.SharePointGroupActions;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Notifier.DTO.SharePointGroupActions;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Governance;
using MivaVex.SecurityManager.Business.Governance.PermissionManagement;
using MivaVex.SecurityManager.Business.Governance.SharePointCrawlerFactory;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    /// <summary>
    /// Class-level attributes apply to every action below, and the prefix is joined to each Route,
    /// so for example the inheritance endpoint is reached at
    /// "security-permissions/change-inheritance".
    /// </summary>
    [LicenseStatus]
    [RoutePrefix("security-permissions")]
    public class PermissionManagementController : ApiController
    {
        /// <summary>
        /// Injected dependencies. Several are not called directly here but are handed on to the
        /// per-request managers built in ChangeInheritance and RemoveUserAccess.
        /// </summary>
        private readonly ISiteService _siteService;
        private readonly IUserActionHelper _userActionHelper;
        private readonly IObjectIdentityService _objectIdentityService;
        private readonly IPrincipalRepository _principalRepository;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISharePointCrawlerFactory _sharePointCrawlerFactory;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly IReportRepository _reportRepository;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly IPermissionsServiceFactory _permissionsServiceFactory;
        private readonly IMapper _mapper;
        private readonly IPrincipalService _principalService;
        private readonly ISystemPrincipalsService _systemPrincipalsService;

        /// <summary>
        /// Stores each dependency as given; no argument is checked, so a null here only shows up
        /// when an action that uses it runs.
        /// </summary>
        public PermissionManagementController(ISiteService siteService, IUserActionHelper userActionHelper, IObjectIdentityService objectIdentityService, IPrincipalRepository principalRepository, ISharePointObjectsRepository sharePointObjectsRepository, ISharePointCrawlerFactory sharePointCrawlerFactory, IUnifiedGroupsRepository unifiedGroupsRepository, IReportRepository reportRepository, IPointSecurityContextFactory pointSecurityContextFactory, IPermissionsServiceFactory permissionsServiceFactory, IMapper mapper, IPrincipalService principalService, ISystemPrincipalsService systemPrincipalsService)
        {
            _siteService = siteService;
            _userActionHelper = userActionHelper;
            _objectIdentityService = objectIdentityService;
            _principalRepository = principalRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _sharePointCrawlerFactory = sharePointCrawlerFactory;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _reportRepository = reportRepository;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _permissionsServiceFactory = permissionsServiceFactory;
            _mapper = mapper;
            _principalService = principalService;
            _systemPrincipalsService = systemPrincipalsService;
        }

        /// <summary>
        /// Get all groups and permission roles.
        /// </summary>
        [HttpGet]
        [Route("{tenantId}/get-site-groups-and-permission-roles/{spObjectId}")]
        public async Task<IHttpActionResult> GetSiteGroupsAndPermissionRoles(int tenantId, int spObjectId)
        {
            // Every action in this controller awaits this before doing any other work; new actions
            // should keep it as the first statement.
            await new SynchronizationContextRemover();
            // The tenant and SharePoint object id both come from the route; the service result is
            // returned unchanged as the response body.
            var groupsAndRoles = await _siteService.GetSpGroupsAndPermissionRolesForSpObject(tenantId, spObjectId);
            return Ok(groupsAndRoles);
        }

        /// <summary>
        /// Unlike the previous route, this one carries no tenantId, so the lookup is keyed by the
        /// SharePoint object id alone and returns only the roles that can be assigned.
        /// </summary>
        [HttpGet]
        [Route("get-site-permission-roles/{spObjectId}")]
        public async Task<IHttpActionResult> GetSitePermissionRoles(int spObjectId)
        {
            await new SynchronizationContextRemover();
            var roles = await _siteService.GetAssignableSitePermissionRolesForSpObject(spObjectId);
            return Ok(roles);
        }

        /// <summary>
        /// Either breaks or restores role inheritance on the selected objects, or stops sharing for
        /// OneDrive objects, depending on the flags in the model.
        /// </summary>
        [HttpPost]
        [Route("change-inheritance")]
        public async Task<IHttpActionResult> ChangeInheritance([FromBody] InheritanceModelDTO model,
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            // An empty DatabaseIds list falls through to a 400 response; if DatabaseIds is null,
            // Enumerable.Any throws ArgumentNullException instead of returning false.
            if (System.Linq.Enumerable.Any(model.DatabaseIds))
            {
                // The security context is only built once at least one object is selected, so an
                // empty request never creates it.
                var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
                // Unlike most actions, this one builds its worker directly rather than through
                // _permissionsServiceFactory, passing the repositories and crawler factory it
                // needs.
                var permissionSPOActions = new RoleInheritanceManager(authenticationContext, _objectIdentityService, _sharePointObjectsRepository, _sharePointCrawlerFactory, _reportRepository, securityContext);

                // IsBreak is checked first and wins over IsOneDriveObject: IsBreak=true with
                // IsOneDriveObject=true gives BreakRolesInheritance; IsBreak=false with
                // IsOneDriveObject=true gives StopSharingObject; both false gives
                // RestoreRolesInheritance.
                var jobType = model.IsBreak ? ProgressJobTypeEnum.BreakRolesInheritance : 
                            model.IsOneDriveObject ? ProgressJobTypeEnum.StopSharingObject : ProgressJobTypeEnum.RestoreRolesInheritance;

                // The callback closes over the manager built above; ExecuteAction supplies the
                // model as data together with a notifier created from the initial state.
                _userActionHelper.ExecuteAction(model,
                    new ProgressNotifierInitialState(model.TenantId, jobType, model.Url, securityContext),
                    (data, notifier) => permissionSPOActions.ChangeInheritance(data, notifier));
                return Ok();
            }

            // The error text depends only on IsOneDriveObject, so an empty request with
            // IsBreak=true and IsOneDriveObject=true gets the "stop sharing" message.
            return model.IsOneDriveObject
                ? BadRequest("No objects selected to stop sharing them.")
                : BadRequest("No objects selected to change permission inheritance.");
        }

        /// <summary>
        /// Applies the permission changes described in the DTO for principals, reported under the
        /// ManagePrincipalPermissions job type.
        /// </summary>
        [HttpPost]
        [Route("manage-principal-permissions")]
        public async Task<IHttpActionResult> ManagePermissions([FromBody] ManagePrincipalPermissionsDTO managePermissionsInfo, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            // The factory binds the service to this caller's access token and security context;
            // the same pattern is used by every action that calls permissionsService.
            var permissionsService = _permissionsServiceFactory.Create(authenticationContext, securityContext);

            _userActionHelper.ExecuteAction(managePermissionsInfo,
                new ProgressNotifierInitialState(managePermissionsInfo.TenantId, ProgressJobTypeEnum.ManagePrincipalPermissions, managePermissionsInfo.Url, securityContext),
                (data, notifier) => permissionsService.ManagePrincipalPermissions(data, notifier));

            return Ok();
        }

        /// <summary>
        /// Removes a user's access across the selected sites, recursing through each site's
        /// contents as the callback's name says.
        /// </summary>
        [HttpPost]
        [Route("remove-user-access")]
        public async Task<IHttpActionResult> RemoveUserAccess([FromBody] UserToDeleteFromSitesDTO selectedSites,
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            // The Graph group manager comes from a static factory keyed on the caller's
            // authentication context, not from the injected dependencies.
            var graphGroupRepository = GraphLoaderFactory.GetGraphLoader<IGraphGroupManager>(authenticationContext);
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            // This manager gets the Graph group manager alongside the principal, unified-group and
            // SharePoint object repositories plus the system principals service, none of which the
            // factory-built service path takes explicitly.
            var permissionManager = new RemoveSitePermissionsManager(_principalRepository, authenticationContext, graphGroupRepository,
                _unifiedGroupsRepository, _sharePointObjectsRepository, _systemPrincipalsService, _sharePointCrawlerFactory, securityContext);

            _userActionHelper.ExecuteAction(selectedSites, new ProgressNotifierInitialState(selectedSites.TenantId, ProgressJobTypeEnum.RemoveUserFromSiteAndSites, selectedSites.Url, securityContext),
                (dto, notifier) => permissionManager.RemovePermissionsOnSiteRecursively(dto, notifier));

            return Ok();
        }

        /// <summary>
        /// Removes a principal from its related objects; the job type keeps its enum spelling,
        /// ReleatedObject.
        /// </summary>
        [HttpPost]
        [Route("remove-access")]
        public async Task<IHttpActionResult> RemoveAccess([FromBody] RemoveAccessDTO removeAccessDTO, 
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            var permissionsService = _permissionsServiceFactory.Create(authenticationContext, securityContext);

            _userActionHelper.ExecuteAction(removeAccessDTO, new ProgressNotifierInitialState(removeAccessDTO.TenantId, ProgressJobTypeEnum.RemovePrincipalFromReleatedObject, removeAccessDTO.Url, securityContext),
                (data, notifier) => permissionsService.RemovePrincipalPermissions(data, notifier));

            return Ok();
        }

        /// <summary>
        /// Removes the users listed in the DTO from a site, reported as RemoveUsersFromSite.
        /// </summary>
        [HttpPost]
        [Route("remove-user-from-site")]
        public async Task<IHttpActionResult> RemoveUserFromSite([FromBody] RemoveUserFromSiteDTO removeUserDTO, 
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            var permissionsService = _permissionsServiceFactory.Create(authenticationContext, securityContext);

            _userActionHelper.ExecuteAction(removeUserDTO, new ProgressNotifierInitialState(removeUserDTO.TenantId, ProgressJobTypeEnum.RemoveUsersFromSite, removeUserDTO.Url, securityContext),
                (data, notifier) => permissionsService.RemoveUserFromSite(data, notifier));

            return Ok();
        }

        /// <summary>
        /// Removes the sharing links selected in the DTO.
        /// </summary>
        [HttpPost]
        [Route("remove-sharing-link")]
        public async Task<IHttpActionResult> RemoveSharingLink([FromBody] SharingLinksActionDTO selectedLinks, 
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            var permissionsService = _permissionsServiceFactory.Create(authenticationContext, securityContext);

            _userActionHelper.ExecuteAction(selectedLinks, new ProgressNotifierInitialState(selectedLinks.TenantId, ProgressJobTypeEnum.RemoveSharingLink, selectedLinks.Url, securityContext),
                (data, notifier) => permissionsService.RemoveSharingLinks(data, notifier));

            return Ok();
        }
        
        /// <summary>
        /// The DTO parameter has no [FromBody], but Web API reads complex types from the request
        /// body by default, so binding matches the other POST actions.
        /// </summary>
        [HttpPost]
        [Route("remove-user-from-specific-sharing-link")]
        public async Task<IHttpActionResult> RemoveUserFromSpecificSharingLink(
            RemoveUserFromSpecificSharingLinkDTO selectedUsers, 
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            var permissionsService = _permissionsServiceFactory.Create(authenticationContext, securityContext);

            _userActionHelper.ExecuteAction(selectedUsers, new ProgressNotifierInitialState(selectedUsers.TenantId, ProgressJobTypeEnum.RemoveUserFromSpecificSharingLink, selectedUsers.Url, securityContext),
                (data, notifier) => permissionsService.RemoveUserFromSpecificSharingLink(data, notifier));

            return Ok();
        }


        /// <summary>
        /// Deletes the selected SharePoint groups from a site under the RemoveSharePointGroup job
        /// type.
        /// </summary>
        [HttpPost]
        [Route("delete-sharepoint-group")]
        public async Task<IHttpActionResult> DeleteSharePointGroupsFromSite([FromBody] DeleteSharePointGroupsDTO selectedSharePointGroups,
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            var permissionsService = _permissionsServiceFactory.Create(authenticationContext, securityContext);

            _userActionHelper.ExecuteAction(selectedSharePointGroups, new ProgressNotifierInitialState(selectedSharePointGroups.TenantId, ProgressJobTypeEnum.RemoveSharePointGroup, selectedSharePointGroups.Url, securityContext),
                (data, notifier) => permissionsService.DeleteSharePointGroupsFromSite(data, notifier));

            return Ok();
        }

        /// <summary>
        /// Removes the selected members from SharePoint groups via
        /// RemovePrincipalsFromSharePointGroup.
        /// </summary>
        [HttpPost]
        [Route("remove-member-from-sharepoint-group")]
        public async Task<IHttpActionResult> RemoveFromSharePointGroup([FromBody] ChangeSharePointGroupMembershipActionDTO selectedSharePointGroupMembers,
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            var permissionsService = _permissionsServiceFactory.Create(authenticationContext, securityContext);

            _userActionHelper.ExecuteAction(selectedSharePointGroupMembers, new ProgressNotifierInitialState(selectedSharePointGroupMembers.TenantId, ProgressJobTypeEnum.RemoveFromSPGroup, selectedSharePointGroupMembers.Url, securityContext),
                (data, notifier) => permissionsService.RemovePrincipalsFromSharePointGroup(data, notifier));

            return Ok();
        }

        /// <summary>
        /// This action shares its method name with the previous one and differs only by parameter
        /// type; the distinct route "add-remove-admins" is what selects it, and one service call
        /// handles both adding and removing admins.
        /// </summary>
        [HttpPost]
        [Route("add-remove-admins")]
        public async Task<IHttpActionResult> RemoveFromSharePointGroup([FromBody] AddRemoveAdminsDTO addRemoveData,
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            // Only the progress job type depends on the flag: IsRemoveAction=true reports
            // RemoveAdmins, false reports AddAdmins; the service itself receives the whole DTO and
            // reads the direction from it.
            var progressJobType = addRemoveData.IsRemoveAction ? ProgressJobTypeEnum.RemoveAdmins : ProgressJobTypeEnum.AddAdmins;
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            var permissionsService = _permissionsServiceFactory.Create(authenticationContext, securityContext);

            _userActionHelper.ExecuteAction(addRemoveData, new ProgressNotifierInitialState(addRemoveData.TenantId, progressJobType, addRemoveData.Url, securityContext),
                (data, notifier) => permissionsService.AddRemoveAdminsFromSite(data, notifier));

            return Ok();
        }

        /// <summary>
        /// Replaces site administrators as described in the DTO, reported as
        /// ChangeSiteAdministrators.
        /// </summary>
        [HttpPost]
        [Route("change-administrators")]
        public async Task<IHttpActionResult> ChangeSiteAdministrators([FromBody] ChangeAdministratorsDTO changeAdministratorsInfo,
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            var permissionsService = _permissionsServiceFactory.Create(authenticationContext, securityContext);

            _userActionHelper.ExecuteAction(changeAdministratorsInfo, 
                new ProgressNotifierInitialState(changeAdministratorsInfo.TenantId, ProgressJobTypeEnum.ChangeSiteAdministrators, changeAdministratorsInfo.Url, securityContext),
                (data, notifier) => permissionsService.ChangeSiteAdministrators(data, notifier));

            return Ok();
        }

        /// <summary>
        /// This is the only action here that carries [OnlyGAPolicy] in addition to the class-level
        /// attribute.
        /// </summary>
        [HttpPost]
        [Route("change-sharing-settings")]
        [OnlyGAPolicy]
        public async Task<IHttpActionResult> ChangeSiteSharingSettings(
            [FromBody] ChangeSharingSettingsDTO changeSharingSettings,
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            var permissionsService = _permissionsServiceFactory.Create(authenticationContext, securityContext);

            _userActionHelper.ExecuteAction(changeSharingSettings,
                new ProgressNotifierInitialState(changeSharingSettings.TenantId, ProgressJobTypeEnum.ChangeDefaultSharingSettings, changeSharingSettings.Url, securityContext),
                (data, notifier) => permissionsService.ChangeSiteSharingSettings(data, notifier));

            return Ok();
        }

        /// <summary>
        /// Grants access as described in the DTO; the caller may choose the job type under which
        /// progress is reported.
        /// </summary>
        [HttpPost]
        [Route("grant-access")]
        public async Task<IHttpActionResult> GrantAccess([FromBody] GrantAccessDTO grantAccessDTO,
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            var permissionsService = _permissionsServiceFactory.Create(authenticationContext, securityContext);

            // A null JobType falls back to GrantAccess; a supplied value changes only how progress
            // is labelled, because the callback still calls GrantAccess either way.
            var progressJobType = grantAccessDTO.JobType ?? ProgressJobTypeEnum.GrantAccess;
            _userActionHelper.ExecuteAction(grantAccessDTO, new ProgressNotifierInitialState(grantAccessDTO.TenantId, progressJobType, grantAccessDTO.Url, securityContext),
                (data, notifier) => permissionsService.GrantAccess(data, notifier));

            return Ok();
        }

        /// <summary>
        /// The only endpoint taking a CancellationToken, which Web API binds to the request's
        /// cancellation, so an aborted request can stop the member lookup.
        /// </summary>
        [HttpGet]
        [Route("get-group-members/{tenantId}/{principalId}")]
        public async Task<IHttpActionResult> GetGroupMembers(int tenantId, int principalId, CancellationToken cancellationToken)
        {
            await new SynchronizationContextRemover();
            var members = await _principalService.GetGroupMembers(tenantId, principalId, cancellationToken);

            return Ok(members);
        }

        /// <summary>
        /// Copies permissions as described in the DTO; like RemoveUserFromSpecificSharingLink, its
        /// DTO is bound from the body without an explicit [FromBody].
        /// </summary>
        [HttpPost]
        [Route("copy-permissions")]
        public async Task<IHttpActionResult> CopyPermissionsFromUser(CopyPermissionsDTO copyPermissionsDTO,
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            var permissionsService = _permissionsServiceFactory.Create(authenticationContext, securityContext);

            // The job type is passed under its enum spelling, CopyPermisions.
            _userActionHelper.ExecuteAction(copyPermissionsDTO, new ProgressNotifierInitialState(copyPermissionsDTO.TenantId, ProgressJobTypeEnum.CopyPermisions, copyPermissionsDTO.Url, securityContext),
                (data, notifier) => permissionsService.CopyPermissions(data, notifier));

            return Ok();
        }
    }
}

/*
 * Exposes a Web API under the "unified-groups" prefix for changing unified group membership and
 * ownership, reading group owners and loading states, and queuing a priority sync for one group.
 * The membership and ownership POST actions share one path: they first await a
 * SynchronizationContextRemover, then build a security context from the request user, then create
 * a group manager from the access token and that context. Each then passes the request DTO, a
 * progress notifier initial state and one manager method to the user action helper. The read
 * actions and SyncGroup do not use a group manager; they narrow the user's group permissions
 * before calling the repository or publishing a command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Application.Bus;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Governance;
using MivaVex.SecurityManager.Business.Governance.Factories;
using MivaVex.SecurityManager.Business.LoadingStateService;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    [LicenseStatus]
    [RoutePrefix("unified-groups")]
    public class UnifiedGroupsController : ApiController
    {
        /// <summary>
        /// All injected services are readonly and are assigned only in the constructor, so every
        /// action in one request uses the same instances.
        /// </summary>
        private readonly IUnifiedGroupsRepository _groupsRepository;
        private readonly IPrincipalService _principalService;
        private readonly ILoadingStateService _loadingStateService;
        private readonly IUserActionHelper _userActionHelper;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly ICommandBus _commandBus;
        private readonly IUnifiedGroupManagerFactory _unifiedGroupManagerFactory;
        private readonly ISecurityGroupsRepository _securityGroupsRepository;

        /// <summary>
        /// Stores the dependencies as they are given, with no checks; a missing dependency shows up
        /// only when an action that uses it runs.
        /// </summary>
        public UnifiedGroupsController(
            IUnifiedGroupsRepository groupsRepository, ICommandBus commandBus, IPrincipalService principalService, ILoadingStateService loadingStateService, IUserActionHelper userActionHelper, IPointSecurityContextFactory pointSecurityContextFactory, IUnifiedGroupManagerFactory unifiedGroupManagerFactory, ISecurityGroupsRepository securityGroupsRepository)
        {
            this._groupsRepository = groupsRepository;
            this._commandBus = commandBus;
            this._principalService = principalService;
            this._loadingStateService = loadingStateService;
            this._userActionHelper = userActionHelper;
            this._pointSecurityContextFactory = pointSecurityContextFactory;
            this._unifiedGroupManagerFactory = unifiedGroupManagerFactory;
            this._securityGroupsRepository = securityGroupsRepository;
        }

        /// <summary>
        /// Passes the selected principals straight to RemoveGroupMembers. RemoveMembers below also
        /// calls RemoveGroupMembers, but it resolves people-picker entries first.
        /// </summary>
        [HttpPost]
        [Route("remove-from-group")]
        public async Task<IHttpActionResult> RemovePrincipal([FromBody] UnifiedGroupMemberDTO selectedPrincipals, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            // Every action awaits this before doing anything else; keep it as the first statement
            // when adding an action so it matches the rest.
            await new SynchronizationContextRemover();
            // The security context comes from the request's User, and the manager is built from
            // both the token and this context, so each request gets its own manager.
            var securityContext = this._pointSecurityContextFactory.CreateSecurityContext(this.User);
            var groupManager = this._unifiedGroupManagerFactory.Create(authenticationContext, securityContext);

            // The action neither awaits nor reads anything returned from ExecuteAction, so the 200
            // below says nothing about whether members were removed. The tenant, job type, URL and
            // security context go into the notifier state that describes the job.
            this._userActionHelper.ExecuteAction(selectedPrincipals,
                new Base.Notifier.ProgressNotifierInitialState(selectedPrincipals.TenantId,
                    ProgressJobTypeEnum.UnifiedGroupRemoveMember, selectedPrincipals.Url, securityContext),
                groupManager.RemoveGroupMembers);

            return this.Ok();
        }

        [HttpPost]
        [Route("remove-members")]
        public async Task<IHttpActionResult> RemoveMembers([FromBody] RemoveMembersDTO removeMembersData, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = this._pointSecurityContextFactory.CreateSecurityContext(this.User);
            var groupManager = this._unifiedGroupManagerFactory.Create(authenticationContext, securityContext);

            // Resolves the people-picker entries into principals for the tenant. The result
            // separates the principals that were ensured from those that failed to ensure.
            var result = await this._principalService.EnsurePeoplePickerPrincipals(removeMembersData.TenantId, removeMembersData.Principals);

            // This is all-or-nothing. For example, if three principals are sent and one fails to
            // ensure, nobody is removed, including the two that were resolved.
            if(!result.PrincipalsThatFailedToEnsure.Any())
            {
                // The DTO is rebuilt from the request's tenant and group ids with the ensured
                // principals, so raw picker entries never reach the manager.
                this._userActionHelper.ExecuteAction(new UnifiedGroupMemberDTO(removeMembersData.TenantId, removeMembersData.GroupIds, result.EnsuredPrincipals),
                    new Base.Notifier.ProgressNotifierInitialState(removeMembersData.TenantId,
                        ProgressJobTypeEnum.UnifiedGroupRemoveMember, removeMembersData.Url, securityContext),
                    groupManager.RemoveGroupMembers);
            }
            else
            {
                // Both outcomes return 200. The client can tell a failure only because this branch
                // sends the ensure result as the response body.
                return this.Ok(result);
            }

            return this.Ok();
        }

        /// <summary>
        /// Same flow as RemovePrincipal, but the job type is UnifiedGroupPromoteToGroupOwner and
        /// the manager method is PromoteGroupMembersToOwners.
        /// </summary>
        [HttpPost]
        [Route("promote-to-owner")]
        public async Task<IHttpActionResult> PromoteToOwner([FromBody] UnifiedGroupMemberDTO selectedPrincipals, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = this._pointSecurityContextFactory.CreateSecurityContext(this.User);
            var groupManager = this._unifiedGroupManagerFactory.Create(authenticationContext, securityContext);

            this._userActionHelper.ExecuteAction(selectedPrincipals,
                new Base.Notifier.ProgressNotifierInitialState(selectedPrincipals.TenantId,
                    ProgressJobTypeEnum.UnifiedGroupPromoteToGroupOwner, selectedPrincipals.Url, securityContext),
                groupManager.PromoteGroupMembersToOwners);

            return this.Ok();
        }

        /// <summary>
        /// Same flow, with job type UnifiedGroupMakeMember and the manager method ChangeToMember.
        /// </summary>
        [HttpPost]
        [Route("change-to-member")]
        public async Task<IHttpActionResult> ChangeToMember([FromBody] UnifiedGroupMemberDTO selectedPrincipals, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = this._pointSecurityContextFactory.CreateSecurityContext(this.User);
            var groupManager = this._unifiedGroupManagerFactory.Create(authenticationContext, securityContext);

            this._userActionHelper.ExecuteAction(selectedPrincipals,
                new Base.Notifier.ProgressNotifierInitialState(selectedPrincipals.TenantId,
                    ProgressJobTypeEnum.UnifiedGroupMakeMember, selectedPrincipals.Url, securityContext),
                groupManager.ChangeToMember);

            return this.Ok();
        }

        /// <summary>
        /// AddMembers and AddToGroup below both record the job type UnifiedGroupAddMember. Their
        /// progress entries differ only by the DTO and the manager method used.
        /// </summary>
        [HttpPost]
        [Route("add-members")]
        public async Task<IHttpActionResult> AddMembers([FromBody] AddMembersDTO addMembersData, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = this._pointSecurityContextFactory.CreateSecurityContext(this.User);
            var groupManager = this._unifiedGroupManagerFactory.Create(authenticationContext, securityContext);

            this._userActionHelper.ExecuteAction(addMembersData,
                new Base.Notifier.ProgressNotifierInitialState(addMembersData.TenantId,
                    ProgressJobTypeEnum.UnifiedGroupAddMember, addMembersData.Url, securityContext),
                groupManager.AddMembers);

            return this.Ok();
        }

        /// <summary>
        /// Takes an AddToGroupDTO and calls AddToGroup on the manager instead of AddMembers.
        /// </summary>
        [HttpPost]
        [Route("add-to-group")]
        public async Task<IHttpActionResult> AddToGroup([FromBody] AddToGroupDTO addMembersData, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = this._pointSecurityContextFactory.CreateSecurityContext(this.User);
            var groupManager = this._unifiedGroupManagerFactory.Create(authenticationContext, securityContext);

            this._userActionHelper.ExecuteAction(addMembersData,
                new Base.Notifier.ProgressNotifierInitialState(addMembersData.TenantId,
                    ProgressJobTypeEnum.UnifiedGroupAddMember, addMembersData.Url, securityContext),
                groupManager.AddToGroup);

            return this.Ok();
        }

        /// <summary>
        /// GET that returns the owners of one group, shaped for the people picker.
        /// </summary>
        [Route("{tenantId}/groups/{groupId}/owners")]
        [HttpGet]
        public async Task<IHttpActionResult> GetOwners(int tenantId, int groupId)
        {
            await new SynchronizationContextRemover();

            var securityContext = this._pointSecurityContextFactory.CreateSecurityContext(this.User);
            // Intersects the user's group permissions for the tenant with the single requested id.
            // The repository gets this narrowed permission set rather than the raw groupId.
            var groupPermissions = securityContext.GetGroupPermissions(tenantId).IntersectWith(new[] { groupId });
            var owners = await this._groupsRepository.GetPeoplePickerMappedGroupOwners(groupPermissions);

            return this.Ok(owners);
        }

        [HttpPost]
        [Route("change-owners")]
        public async Task<IHttpActionResult> ChangeOwners([FromBody] ChangeOwnersDTO ownersData, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var securityContext = this._pointSecurityContextFactory.CreateSecurityContext(this.User);
            var groupManager = this._unifiedGroupManagerFactory.Create(authenticationContext, securityContext);

            this._userActionHelper.ExecuteAction(ownersData,
                new Base.Notifier.ProgressNotifierInitialState(ownersData.TenantId,
                    ProgressJobTypeEnum.UnifiedGroupChangeOwners, ownersData.Url, securityContext),
                groupManager.ChangeOwners);

            return this.Ok();
        }

        /// <summary>
        /// This action has no HttpGet attribute. Web API maps it to GET because its name starts
        /// with "Get".
        /// </summary>
        [Route("{tenantId}/group-details")]
        [ResponseType(typeof(List<Business.Models.GridViewModels.GroupOverviewGridViewModel>))]
        public async Task<IHttpActionResult> GetGroupsLive(int tenantId)
        {
            await new SynchronizationContextRemover();
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(this.User);
            // The security context is passed along so the loading states can be chosen by the
            // user's permissions.
            var groupLoadingStates = await _loadingStateService.GetGroupLoadingStates(tenantId, securityContext);

            return Ok(groupLoadingStates);
        }

        /// <summary>
        /// Queues a priority sync for one group, and for a Team also for its connected private
        /// channel sites.
        /// </summary>
        [Route("{tenantDatabaseId}/sync-group/{groupDatabaseId}")]
        [HttpPost]
        public async Task<IHttpActionResult> SyncGroup(int tenantDatabaseId, int groupDatabaseId)
        {
            await new SynchronizationContextRemover();
            var group = await _groupsRepository.GetUnifiedGroupByIdAsync(groupDatabaseId);
            // The null check runs first, so group.TenantID is read only when the group exists. A
            // missing group, a group of another tenant and a group without permission all give
            // 403, so the caller cannot tell them apart.
            if (group == null || group.TenantID != tenantDatabaseId
                || !_pointSecurityContextFactory.CreateSecurityContext(this.User).GetGroupPermissions(tenantDatabaseId).CanAccessObject(groupDatabaseId))
            {
                return StatusCode(HttpStatusCode.Forbidden);
            }

            // Stays null for groups that are not Teams, and the command below is then published
            // with null site ids.
            IEnumerable<int> connectedSiteIds = null;
            if (group.SiteType.IsTeam())
            {
                // Builds a second security context from the same User as the one used in the
                // access check above.
                var securityContext = _pointSecurityContextFactory.CreateSecurityContext(this.User);
                var connectedPermissions =
                    securityContext.GetGroupPermissions(tenantDatabaseId)
                        .IntersectWith(new HashSet<int> { groupDatabaseId });

                // Fetches the Team's channel data for the tenant, limited to this group's
                // permission and to active sites. Entries without a connected site are dropped;
                // for example, connected ids 5, null and 9 become 5 and 9. Where/Select are
                // deferred, so the filter runs only when the sequence is enumerated.
                connectedSiteIds = (await _groupsRepository.GetTeamPrivateChannelDataAsync(tenantDatabaseId,
                    connectedPermissions, default, SiteStateEnum.Active))
                                .Where(c => c.ConnectedSiteId != null)
                                .Select(c => c.ConnectedSiteId.Value);
            }

            // Publishes to the task master sync queue with the tenant, the group's object id, its
            // connected site collection id and the channel site ids. Ok is returned only after
            // Publish completes.
            await _commandBus.Publish(new GroupsSyncPriorityCommand(tenantDatabaseId, group.GroupObjectID, 
                group.ConnectedSiteCollectionID, connectedSiteIds), ServiceBusParameters.ServiceBusTaskMasterSyncQueueName,
                10);

            return this.Ok();

        }
    }
}

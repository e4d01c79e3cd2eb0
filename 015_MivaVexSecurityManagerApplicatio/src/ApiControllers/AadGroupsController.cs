/*
 * Exposes four POST endpoints that change AAD group membership by handing each request body to a
 * shared user-action helper. Every action follows the same path. It builds a security scope from
 * the caller's User, asks the group-manager factory for a manager bound to that scope and the
 * access-token authentication context, then passes the body, a progress-notifier initial state and
 * one manager method to ExecuteAction. The three injected services are the only state shared
 * between requests; scope and manager are rebuilt per call.
 */
using MivaVex.Point.Application.SeedWork;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.Logging.LoggingTags;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Governance.Factories;
using MivaVex.SecurityManager.SPO.Authentication;
using System.Threading.Tasks;
using System.Web.Http;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    /// <summary>
    /// Each Route joins this prefix, so the first action answers POST
    /// aad-groups/remove-from-aad-group.
    /// </summary>
    [LicenseStatus]
    [RoutePrefix("aad-groups")]
    public class AadGroupsController : ApiController
    {
        /// <summary>
        /// Set once in the constructor and reused by all four actions, which give the helper their
        /// body, notifier state and manager method.
        /// </summary>
        private readonly IUserActionHelper _userActionHelper;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly IAadGroupManagerFactory _aadGroupManagerFactory;

        public AadGroupsController(
            IUserActionHelper userActionHelper,
            IPointSecurityContextFactory pointSecurityContextFactory,
            IAadGroupManagerFactory aadGroupManagerFactory
            )
        {
            _userActionHelper = userActionHelper;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _aadGroupManagerFactory = aadGroupManagerFactory;
        }

        [HttpPost]
        [Route("remove-from-aad-group")]
        public async Task<IHttpActionResult> RemovePrincipalFromAadGroup([FromBody] AadGroupMemberDTO selectedPrincipals, [FromAccessToken]IPointAuthenticationContext authenticationContext)
        {
            // Awaited before any other step, so scope and manager creation run as this await's
            // continuation.
            await new SynchronizationContextRemover();
            // The scope comes from this request's User and goes into both the manager and the
            // notifier state, so both carry one security context.
            var scope = _pointSecurityContextFactory.CreateSecurityContext(User);
            // A fresh manager per request binds the caller's own access-token context, so no
            // manager outlives the request that supplied it.
            var manager = _aadGroupManagerFactory.Create(authenticationContext, scope);
            // The manager method is passed as a delegate rather than called here. The body's
            // TenantId and Url, with the job type RemoveOffice365GroupMember, seed the notifier
            // state.
            _userActionHelper.ExecuteAction(selectedPrincipals,
                                            new ProgressNotifierInitialState(selectedPrincipals.TenantId,
                                                                        ProgressJobTypeEnum.RemoveOffice365GroupMember,
                                                                        selectedPrincipals.Url,
                                                                        scope),
                                            manager.RemoveGroupMembers);
            // Ok is returned once ExecuteAction returns; nothing from the action is read into the
            // response.
            return Ok();
        }

        [HttpPost]
        [Route("add-members-to-security-group")]
        public async Task<IHttpActionResult> AddMembersToSecurityGroup([FromBody] AddMembersDTO addMembersData, [FromAccessToken]IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var scope = _pointSecurityContextFactory.CreateSecurityContext(User);
            var manager = _aadGroupManagerFactory.Create(authenticationContext, scope);
            // Takes an AddMembersDTO instead of AadGroupMemberDTO but reads the same TenantId and
            // Url. The job type here is UpdateSecurityGroupMembers.
            _userActionHelper.ExecuteAction(addMembersData,
                                            new ProgressNotifierInitialState(addMembersData.TenantId,
                                                                        ProgressJobTypeEnum.UpdateSecurityGroupMembers,
                                                                        addMembersData.Url,
                                                                        scope),
                                            manager.AddMembersToSecurityGroup);
            return Ok();
        }

        [HttpPost]
        [Route("change-to-security-group-member")]
        public async Task<IHttpActionResult> ChangeToSecurityGroupMember([FromBody] AadGroupMemberDTO changeMembersData, [FromAccessToken]IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var scope = _pointSecurityContextFactory.CreateSecurityContext(User);
            var manager = _aadGroupManagerFactory.Create(authenticationContext, scope);
            // The job type DemoteToSecurityGroupMember labels the notifier state, while
            // ChangeToSecurityGroupMembers is the delegate handed to the helper.
            _userActionHelper.ExecuteAction(changeMembersData,
                                            new ProgressNotifierInitialState(changeMembersData.TenantId,
                                                                        ProgressJobTypeEnum.DemoteToSecurityGroupMember,
                                                                        changeMembersData.Url,
                                                                        scope),
                                            manager.ChangeToSecurityGroupMembers);
            return Ok();
        }


        [HttpPost]
        [Route("promote-to-security-group-owner")]
        public async Task<IHttpActionResult> PromoteToSecurityGroupOwner([FromBody] AadGroupMemberDTO promoteOwnersData, [FromAccessToken]IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var scope = _pointSecurityContextFactory.CreateSecurityContext(User);
            var manager = _aadGroupManagerFactory.Create(authenticationContext, scope);
            // Same sequence as the other actions; only the job type PromoteOwnersToAADGroup and
            // the delegate PromoteToSecurityGroupOwners differ.
            _userActionHelper.ExecuteAction(promoteOwnersData,
                                            new ProgressNotifierInitialState(promoteOwnersData.TenantId,
                                                                        ProgressJobTypeEnum.PromoteOwnersToAADGroup,
                                                                        promoteOwnersData.Url,
                                                                        scope),
                                            manager.PromoteToSecurityGroupOwners);
            return Ok();
        }

    }
}

/*
 * Exposes endpoints that change point-security roles: removing access from a point role and
 * assigning users to a point role. Each action builds a security context from the request
 * principal and hands the posted DTO and a ProgressNotifierInitialState to
 * IUserActionHelper.ExecuteAction. It also supplies a lambda that calls IPointRolesService and
 * then publishes a SettingsUpdateCommand, flagged as a point-security change, to the backend sync
 * queue.
 */
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Application.Bus;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.ServiceBus.Abstractions;
using MivaVex.SecurityManager.SPO.Authentication;
using System.Threading.Tasks;
using System.Web.Http;
using MivaVex.SecurityManager.TaskMaster;
 
namespace MivaVex.SecurityManager.Application.ApiControllers
{
    /// <summary>
    /// Both LicenseStatus and OnlyGAPolicy are applied at class level, so they cover every action
    /// here.
    /// </summary>
    [LicenseStatus]
    [OnlyGAPolicy]
    [RoutePrefix("point-security-permissions")]
    public class PointSecurityController : ApiController
    {
        private readonly IPointRolesService _pointRolesService;
        private readonly IUserActionHelper _userActionHelper;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly ICommandBus _bus;


        public PointSecurityController(IUserActionHelper userActionHelper, IPointRolesService pointRolesService,
            IPointSecurityContextFactory pointSecurityContextFactory, ICommandBus bus)
        {
            _userActionHelper = userActionHelper;
            _pointRolesService = pointRolesService;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _bus = bus;
        }


        [HttpPost]
        [Route("remove-access-from-point")]
        public async Task<IHttpActionResult> RemoveAccessFromPoint([FromBody] RemoveAccessFromPointRoleDTO selectedDatabaseIds,
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            var pointSecurityContext = _pointSecurityContextFactory.CreateSecurityContext(User);

            // The notifier's tenant id and URL come from the posted DTO, and authenticationContext
            // is not read. ExecuteAction's result is not awaited, so Ok is returned right after
            // the call rather than after the lambda finishes.
            _userActionHelper.ExecuteAction(selectedDatabaseIds, new ProgressNotifierInitialState(selectedDatabaseIds.TenantId, ProgressJobTypeEnum.RemoveAccessFromPoint, selectedDatabaseIds.Url, pointSecurityContext),
                async (removeAccessData, progressNotifier) =>
                {
                    // The security context created above is captured and passed to the service.
                    // The sync command is published only after the removal completes without
                    // throwing.
                    await _pointRolesService.RemoveAccessFromPointRole(removeAccessData, progressNotifier, pointSecurityContext);
                    
                    await _bus.Publish(new SettingsUpdateCommand(pointSecuritySettingsUpdated:true), Parameters.BackendSyncQueueName);
                });
            return Ok();
        }

        [HttpPost]
        [Route("assign-users-to-point-role")]
        public async Task<IHttpActionResult> AssignUsersToPointRole([FromBody] AssignUsersToPointRoleDTO changeUserRoleData, [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            var pointSecurityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            _userActionHelper.ExecuteAction(changeUserRoleData, new ProgressNotifierInitialState(
                changeUserRoleData.TenantId, ProgressJobTypeEnum.AssignUsersToRole, changeUserRoleData.Url, pointSecurityContext),
                async (assingUsersToRoleData, progressNotifier) =>
                {
                    // Unlike removal, no security context is passed to the service here; the
                    // publish again follows the role change.
                    await _pointRolesService.AssignUsersToPointRole(assingUsersToRoleData, progressNotifier);

                    await _bus.Publish(new SettingsUpdateCommand(pointSecuritySettingsUpdated: true), Parameters.BackendSyncQueueName);
                });

            return Ok();
        }
        }
}

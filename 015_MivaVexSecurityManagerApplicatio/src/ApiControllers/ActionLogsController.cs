/*
 * Serves one GET endpoint under the actions route prefix that returns the details of a single
 * action log. The route supplies the numeric id, a security context is built from the calling
 * user, and both are passed to the action logs service, whose result becomes the response body.
 */
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Services.Contracts;
using System.Threading.Tasks;
using System.Web.Http;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    [LicenseStatus]
    [RoutePrefix("actions")]
    public class ActionLogsController : ApiController
    {
        private readonly IActionLogsService _actionLogsService;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;


        public ActionLogsController(IActionLogsService actionLogsService, IPointSecurityContextFactory pointSecurityContextFactory)
        {
            _actionLogsService = actionLogsService;
            _pointSecurityContextFactory = pointSecurityContextFactory;
        }

        [Route("details/{actionLogId}")]
        [HttpGet]
        public async Task<MivaVex.SecurityManager.Business.Models.GridViewModels.Actions.ActionDetailsViewModel> ActionLogDetails(int actionLogId)
        {
            await new SynchronizationContextRemover();
            // The security context is created for each request from User, so the service call gets
            // the current caller's identity rather than anything stored on the controller.
            var securityContext = _pointSecurityContextFactory.CreateSecurityContext(User);
            return await _actionLogsService.GetActionLogDetails(actionLogId, securityContext);
        }
    }
}

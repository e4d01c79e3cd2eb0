/*
 * Exposes two Web API endpoints under the teams-app prefix that read and trigger deployment of the
 * Teams app for the caller's tenant. Both are guarded by the LicenseStatus and OnlyGAPolicy
 * attributes. Each action first leaves the current synchronization context, then passes the
 * authentication context taken from the access token to the deploy service.
 */
using System.Threading.Tasks;
using System.Web.Http;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.TeamsApp;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Application.TeamsApp
{
    [LicenseStatus]
    [RoutePrefix("teams-app")]
    public class TeamsAppController : ApiController
    {
        private readonly ITeamsAppDeployService _deployService;

        public TeamsAppController(ITeamsAppDeployService deployService)
        {
            _deployService = deployService;
        }

        [OnlyGAPolicy]
        [Route]
        [HttpGet]
        public async Task<IHttpActionResult> Get([FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            var deploymentState = await _deployService.GetDeploymentState(authenticationContext);

            // Copies only the status and deployed version from the service result into the
            // returned DTO.
            return Ok(new TeamsAppStateDto
            {
                DeploymentStatus = deploymentState.Status,
                VersionDeployed = deploymentState.VersionDeployed
            });
        }

        [OnlyGAPolicy]
        [Route("deploy")]
        [HttpPost]
        public async Task<IHttpActionResult> DeployTeamsApp([FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            // An empty 200 is returned only after the service call completes. An exception from
            // the service propagates to Web API instead.
            await _deployService.DeployTeamsAppToTenant(authenticationContext);
            
            return Ok();
        }
    }

    [TypeScript]
    public class TeamsAppStateDto
    {
        public TeamsAppDeploymentStatusEnum DeploymentStatus { get; set; }
        public string VersionDeployed { get; set; }
    }
}

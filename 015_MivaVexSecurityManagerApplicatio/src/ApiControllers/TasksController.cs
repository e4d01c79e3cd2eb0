/*
 * Serves task data for a signed-in user and lets them complete site permissions reviews, all under
 * the "tasks" route prefix. Each action first awaits SynchronizationContextRemover, then builds a
 * security context from the request principal. It uses that context to resolve the tenant user or
 * check site access, and then calls ITaskService. Completing a review goes a longer way: the site
 * and tenant are resolved from the review, access is checked, and the review is marked accessed.
 * The completion then runs through IUserActionHelper with progress-notifier state, and the result
 * is logged against the loaded tenant.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    [RoutePrefix("tasks")]
    [LicenseStatus]
    public class TasksController : ApiController
    {
        private readonly ITaskService _taskService;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly ITenantService _tenantService;
        private readonly IUserActionHelper _userActionHelper;
        private readonly ISitesRepository _sitesRepository;

        public TasksController(ITaskService taskService, IPointSecurityContextFactory pointSecurityContextFactory,
            ITenantService tenantService, IUserActionHelper userActionHelper, ISitesRepository sitesRepository)
        {
            _taskService = taskService;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _tenantService = tenantService;
            _userActionHelper = userActionHelper;
            _sitesRepository = sitesRepository;
        }

        [HttpGet]
        [Route("{tenantId}")]
        public async Task<IHttpActionResult> GetAllTasks(int tenantId)
        {
            await new SynchronizationContextRemover();
            // GetUser yields null when the caller has no user record in this tenant, and that case
            // is answered with 400 rather than 403.
            var currentUser = _pointSecurityContextFactory.CreateSecurityContext(User).GetUser(tenantId);

            if (currentUser == null)
            {
                return BadRequest("User not found");
            }

            var taskOverview = await _taskService.GetAllUserTasks(tenantId, currentUser.Id);

            return Ok(taskOverview);
        }

        [HttpPost]
        [Route("complete-site-permissions-review")]
        public async Task<IHttpActionResult> CompletePermissionsReview([FromBody] SitePermissionsReviewCompleteDTO reviewDTO,
            [FromAccessToken] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            // The body carries no tenant or site, so both are derived from the review id and user
            // id rather than trusted from the client, and the later access check uses them.
            var (siteId, tenantId) = await this._userActionHelper.GetSiteIdAndTenantId(new PermissionsReviewInfo( reviewDTO.PermissionsReviewId, reviewDTO.UserId, true ));
            // Awaited before any call that changes review state, so the access check comes ahead
            // of marking the review accessed and completing it.
            await this._userActionHelper.EnsureCanAccessAndFilterSite(this.User, tenantId, siteId);
            
            // Marks the review as accessed before the completion below runs.
            this._taskService.PermissionsReviewAccessed(tenantId, reviewDTO.PermissionsReviewId);



            // Merges the body fields with the server-resolved site and tenant, the current user
            // and a UTC completion time. The helper runs CompleteSitePermissionsReview with this
            // DTO, and the progress job is keyed by tenant, the CompletePermissionsReview job type
            // and the review URL. The returned info feeds the audit log below.
            var completedReviewInfo = await _userActionHelper.ExecuteActionWithResult(new ExtendedSitePermissionsReviewCompleteDTO { PermissionsReviewId = reviewDTO.PermissionsReviewId, SiteId = siteId, UserId = reviewDTO.UserId, Comment = reviewDTO.Comment, TenantId = tenantId, Url = reviewDTO.Url, User = _pointSecurityContextFactory.CreateSecurityContext(User).GetUser(tenantId), CompletedTime = System.DateTime.UtcNow }, new Base.Notifier.ProgressNotifierInitialState(tenantId, Base.Enums.ProgressJobTypeEnum.CompletePermissionsReview, reviewDTO.Url, _pointSecurityContextFactory.CreateSecurityContext(User)), _taskService.CompleteSitePermissionsReview);

            // The full tenant object is needed by the completion log call, which receives it
            // together with the raw tenant id.
            var tenant = await _tenantService.GetTenantByDatabaseId(tenantId);

            await this._userActionHelper.LogUserCompletedReview(tenant, siteId, tenantId, reviewDTO.PermissionsReviewId, completedReviewInfo);


            return Ok();
        }

        [HttpGet]
        [Route("{tenantId}/pending-task-count")]
        public async Task<IHttpActionResult> GetCurrentUserPendingTaskCount(int tenantId)
        {
            await new SynchronizationContextRemover();
            var currentUser = _pointSecurityContextFactory.CreateSecurityContext(User).GetUser(tenantId);

            if (currentUser == null)
            {
                return BadRequest("User not found");
            }

            var result = await _taskService.GetPendingTaskCountForUser(tenantId, currentUser.Id);

            // Wrapped in an anonymous object so the JSON body has a named pendingTasksCount
            // property instead of a bare number.
            return Ok(new { pendingTasksCount = result });
        }

        [HttpGet]
        [Route("{tenantId}/site-details/{selectedSiteId}")]
        public async Task<IHttpActionResult> GetSiteTaskDetails(int tenantId, int selectedSiteId)
        {
            await new SynchronizationContextRemover();

            // Despite its name, this holds the caller's security context, which is reused for the
            // user lookup, site permissions and base permissions.
            var siteEntity = this._pointSecurityContextFactory.CreateSecurityContext(User);
            var currentUser = siteEntity.GetUser(tenantId);

            if (currentUser == null)
            {
                return BadRequest("User not found");
            }

            // Runs only after the user check, so an unknown user gets 400 even for a site they
            // could not access.
            if (siteEntity.GetSitePermissions(tenantId).CanAccessObject(selectedSiteId) == false)
            {
                return StatusCode(HttpStatusCode.Forbidden);
            }

            // Callers with global write access are passed to the service as having full
            // permissions, which may widen the task details returned.
            var hasFullPermissions = siteEntity.GetBasePermissions(tenantId).HasGlobalWriteAccess;

            var result =  await this._taskService.GetSiteTaskExtraInfo(tenantId, selectedSiteId, currentUser.Id, hasFullPermissions);

            return Ok(result);
        }

        [HttpPost]
        [Route("check-site-review-status")]
        public async Task<IHttpActionResult> GetSitePermissionsReviewStatus(PermissionsReviewSiteCheckDTO info)
        {
            await new SynchronizationContextRemover();

            var siteEntity = this._pointSecurityContextFactory.CreateSecurityContext(User);
            // Tenant and site ids come from the posted DTO, and both checks below use them before
            // the service sees the DTO.
            var currentUser = siteEntity.GetUser(info.TenantDatabaseId);

            if (currentUser == null)
            {
                return BadRequest("User not found");
            }

            if (siteEntity.GetSitePermissions(info.TenantDatabaseId).CanAccessObject(info.SiteId) == false)
            {
                return StatusCode(HttpStatusCode.Forbidden);
            }


            // The whole security context is handed on, so the service can make its own permission
            // decisions.
            var result = await this._taskService.GetSitePermissionsReviewStatus(info, siteEntity);

            return Ok(result);

        }

        [HttpGet]
        [Route("last-review-date/{siteId}/{permissionsReviewId}")]
        public async Task<IHttpActionResult> GetLastPermissionsReviewDate(int siteId, int permissionsReviewId)
        {
            await new SynchronizationContextRemover();

            // The route has no tenant, so the site is loaded first to learn its tenant for the
            // permission lookup. The lookup is not cancellable.
            var site = await _sitesRepository.GetConnectedSiteCollectionByDbId(siteId, CancellationToken.None);
            // A missing site and an inaccessible site both return 403, so the response does not
            // reveal whether the site id exists.
            if (site == null || _pointSecurityContextFactory.CreateSecurityContext(User).GetSitePermissions(site.TenantId).CanAccessObject(siteId) == false)
            {
                return StatusCode(HttpStatusCode.Forbidden);
            }

            var result = await this._taskService.GetLastPermissionsReviewDate(siteId, permissionsReviewId);

            return Ok(result);

        }
    }
}

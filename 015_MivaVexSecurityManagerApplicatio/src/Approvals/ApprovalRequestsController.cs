/*
 * Exposes the approval request endpoints under approvals/requests. They list the current user's
 * requests, approve or reject one stage of a request, cancel a request, and read a request's
 * details. Every action finds the caller's user id the same way, from the tenant in the access
 * token plus the request's principal. It then passes that id, together with route and body values,
 * into an approvals module query or command. The details endpoint hands off to the response
 * adapter, which needs both the approvals and provisioning modules.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using MediatR;
using MivaVex.Point.Approvals.Application.ApprovalRequests.ApproveApprovalRequest;
using MivaVex.Point.Approvals.Application.ApprovalRequests.CancelApprovalRequest;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestDetails;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestsForUser;
using MivaVex.Point.Approvals.Application.ApprovalRequests.RejectApprovalRequest;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Domain.SeedWork;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.SecurityManager.Application.ApiControllers;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Application.Approvals.ApprovalRequestDetails;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;
using NSwag.Annotations;

namespace MivaVex.SecurityManager.Application.Approvals
{
    [LicenseStatus]
    [RoutePrefix("approvals/requests")]
    [AllowAnyTenantUser]
    public class ApprovalRequestsController : ApiController
    {
        private readonly ITenantService _tenantService;
        private readonly IApprovalsModule _approvalsModule;
        private readonly IProvisioningModule _provisioningModule;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;

        public ApprovalRequestsController(
            ITenantService tenantService, 
            IApprovalsModule approvalsModule,
            IProvisioningModule provisioningModule,
            IPointSecurityContextFactory pointSecurityContextFactory)
        {
            _tenantService = tenantService;
            _approvalsModule = approvalsModule;
            _provisioningModule = provisioningModule;
            _pointSecurityContextFactory = pointSecurityContextFactory;
        }

        [Route("")]
        [HttpGet]
        [SwaggerResponse(typeof(IEnumerable<ApprovalRequestsDto>))]
        public async Task<IHttpActionResult> All([FromAccessToken][OpenApiIgnore] IPointAuthenticationContext authenticationContext,
            [FromUri] ApprovalRequestsTypeEnum type = ApprovalRequestsTypeEnum.All)
        {
            await new SynchronizationContextRemover();
            var userId = getCurrentUserId(authenticationContext);
            var requests = await _approvalsModule.ExecuteQuery(new GetApprovalRequestsForUserQuery(userId, type));

            return Ok(requests);
        }
        
        /// <summary>
        /// Approve and Reject differ only in the command they send. Both take a stage id, because
        /// the command acts on one stage of the request, and both read the comment from the body.
        /// </summary>
        [Route("{requestId}/stage/{stageId}/approve")]
        [HttpPost]
        [SwaggerResponse(null)]
        public async Task<IHttpActionResult> Approve(
            [FromUri] int requestId,
            [FromUri] int stageId, 
            [FromBody] ResolveApprovalRequestDto resolveApprovalRequestDto,
            [FromAccessToken][OpenApiIgnore] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var userId = getCurrentUserId(authenticationContext);
            await _approvalsModule.ExecuteCommand(new ApproveApprovalRequestCommand(requestId, stageId, userId, resolveApprovalRequestDto.Comment));

            // Returns an empty 200 once the command completes; any exception thrown by the command
            // propagates out of the action.
            return Ok();
        }
        
        [Route("{requestId}/stage/{stageId}/reject")]
        [HttpPost]
        [SwaggerResponse(null)]
        public async Task<IHttpActionResult> Reject(
            [FromUri] int requestId,
            [FromUri] int stageId,
            [FromBody] ResolveApprovalRequestDto resolveApprovalRequestDto,
            [FromAccessToken][OpenApiIgnore] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var userId = getCurrentUserId(authenticationContext);
            await _approvalsModule.ExecuteCommand(new RejectApprovalRequestCommand(requestId, stageId, userId, resolveApprovalRequestDto.Comment));

            return Ok();
        }
        
        [Route("{requestId}/cancel")]
        [HttpPost]
        [SwaggerResponse(null)]
        public async Task<IHttpActionResult> Cancel(
            [FromUri] int requestId,
            [FromAccessToken][OpenApiIgnore] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var userId = getCurrentUserId(authenticationContext);
            // Cancel targets the whole request, so only the request id and the caller's user id
            // are sent, with no stage and no comment.
            await _approvalsModule.ExecuteCommand(new CancelApprovalRequestCommand(requestId, userId));

            return Ok();
        }

        [Route("{requestId}")]
        [HttpGet]
        [SwaggerResponse(typeof(ApprovalRequestDetailsResponseDto))]
        public async Task<IHttpActionResult> GetDetails(
            [FromUri] int requestId,
            [FromAccessToken][OpenApiIgnore] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var userId = getCurrentUserId(authenticationContext);
            // A new adapter is built for each call from the injected modules, so no adapter state
            // carries over between requests.
            var adapter = new GetApprovalRequestDetailsResponseAdapter(_approvalsModule, _provisioningModule);
            var details = await adapter.GetApprovalRequestDetails(requestId, userId);

            return Ok(details);
        }
        
        /// <summary>
        /// Takes two lookups. The tenant GUID from the token is mapped to the tenant's database id
        /// through the cached tenant info, and that id selects the user inside a security context
        /// built from User. The token supplies only the tenant; the user itself comes from the
        /// controller's User principal.
        /// </summary>
        private int getCurrentUserId(IPointAuthenticationContext authenticationContext)
        {
            var tenantGuid = authenticationContext.TenantGuid;
            int tenantId = _tenantService.GetTenantCachedInfo(tenantGuid).DatabaseId;
            return _pointSecurityContextFactory.CreateSecurityContext(User).GetUser(tenantId).Id;
        }
    }

    /// <summary>
    /// Request body for approve and reject; Comment is passed through unchanged to the command.
    /// </summary>
    public class ResolveApprovalRequestDto
    {
        public string Comment { get; set; }
    }
}

/*
 * Serves tenant-scoped HTTP endpoints under approvals/policies for listing, reading, creating,
 * versioning and deleting approval policies. Each action first awaits a
 * SynchronizationContextRemover. It then turns the access token's tenant GUID into a tenant
 * database id through the tenant service, and passes the work to the approvals module as a query
 * or a command. Create and update share publishCore and differ only in the policy id they pass to
 * the request adapter. Reading or deleting a single policy loads it first and answers NotFound
 * when its tenant id is not the caller's.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using AutoMapper;
using NJsonSchema.Annotations;
using NSwag.Annotations;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.DeleteApprovalPolicy;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.GetAllApprovalPolicies;
using MivaVex.Point.Approvals.Application.ApprovalPolicies.GetApprovalPolicyDetails;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Application.Approvals.ApprovalPolicies;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Application.Approvals
{
    [LicenseStatus]
    [RoutePrefix("approvals/policies")]
    public class ApprovalPoliciesController : ApiController
    {
        /// <summary>
        /// Maps the token's tenant GUID to the database id that queries and the ownership checks
        /// use.
        /// </summary>
        private readonly ITenantService _tenantService;
        /// <summary>
        /// Runs every query and command; the controller keeps no policy state of its own.
        /// </summary>
        private readonly IApprovalsModule _approvalsModule;
        private readonly IPrincipalService _principalService;
        private readonly IMapper _mapper;

        /// <summary>
        /// All four dependencies are injected and stored as given; none is checked for null here.
        /// </summary>
        public ApprovalPoliciesController(ITenantService tenantService, IApprovalsModule approvalsModule, IPrincipalService principalService, IMapper mapper)
        {
            _tenantService = tenantService;
            _approvalsModule = approvalsModule;
            _principalService = principalService;
            _mapper = mapper;
        }

        /// <summary>
        /// Returns all approval policies for tenant
        /// </summary>
        /// <param name="authenticationContext"></param>
        /// <param name="includeAutoApprovals"></param>
        /// <returns></returns>
        [Route("")]
        [OnlyGAPolicy]
        [HttpGet]
        [SwaggerResponse(typeof(List<ApprovalPolicyDto>))]
        public async Task<IHttpActionResult> GetAll([FromAccessToken] [OpenApiIgnore] IPointAuthenticationContext authenticationContext, bool includeAutoApprovals = false)
        {
            // As in every action here, this is awaited before the tenant lookup or any module
            // call.
            await new SynchronizationContextRemover();
            // Only the cached database id reaches the module; the GUID itself is never passed on.
            var tenantId = _tenantService.GetTenantCachedInfo(authenticationContext.TenantGuid).DatabaseId;
            // includeAutoApprovals goes into the query unchanged and is false when the caller
            // omits it.
            var approvalPolicies = await _approvalsModule.ExecuteQuery(new GetAllApprovalPoliciesQuery(tenantId, includeAutoApprovals));

            return Ok(approvalPolicies);
        }

        /// <summary>
        /// Store new approval policy
        /// </summary>
        /// <param name="request"></param>
        /// <param name="authenticationContext"></param>
        /// <returns></returns>
        [Route("")]
        [OnlyGAPolicy]
        [HttpPost]
        [SwaggerResponse(null)]
        public async Task<IHttpActionResult> Publish([FromBody][NotNull] PublishApprovalPolicyRequest request, [FromAccessToken] [OpenApiIgnore] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            // Passing null as the policy id is the only difference from PublishNewVersion, which
            // passes the id from the route.
            return await publishCore(null, request, authenticationContext);
        }

        /// <summary>
        /// Updates the approval policy
        /// </summary>
        /// <param name="policyId"></param>
        /// <param name="request"></param>
        /// <param name="authenticationContext"></param>
        [Route("{policyId}")]
        [OnlyGAPolicy]
        [HttpPut]
        [SwaggerResponse(null)]
        public async Task<IHttpActionResult> PublishNewVersion([FromUri]int policyId, [FromBody][NotNull] PublishApprovalPolicyRequest request, [FromAccessToken] [OpenApiIgnore] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            return await publishCore(policyId, request, authenticationContext);
        }

        /// <summary>
        /// Builds a command from the request through the adapter, giving it the principal service,
        /// the token's tenant id and the optional policy id. It then executes the command and
        /// returns an empty 200.
        /// </summary>
        private async Task<IHttpActionResult> publishCore(int? policyId, PublishApprovalPolicyRequest request, IPointAuthenticationContext authenticationContext)
        {
            var tenantId = _tenantService.GetTenantCachedInfo(authenticationContext.TenantGuid).DatabaseId;
            var toCommandAdapter = new PublishApprovalPolicyRequestToCommandAdapter(request);
            var command = await toCommandAdapter.ToCommand(_principalService, tenantId, policyId);

            await _approvalsModule.ExecuteCommand(command);

            return Ok();
        }

        /// <summary>
        /// Returns approval policy details
        /// </summary>
        /// <param name="policyId"></param>
        /// <param name="authenticationContext"></param>
        /// <returns></returns>
        [Route("{policyId}")]
        [OnlyGAPolicy]
        [HttpGet]
        [SwaggerResponse(typeof(PublishApprovalPolicyRequest))]
        public async Task<IHttpActionResult> GetPolicyDetails([FromUri]int policyId, [FromAccessToken] [OpenApiIgnore] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var tenantId = _tenantService.GetTenantCachedInfo(authenticationContext.TenantGuid).DatabaseId;
            // The policy is loaded by id alone, so the tenant comparison below is what limits the
            // result to the caller's tenant.
            var policy = await _approvalsModule.ExecuteQuery(new GetApprovalPolicyDetailsQuery(policyId));
            if (policy.TenantId != tenantId)
            {
                // A policy owned by another tenant gets the same 404 as one that does not exist.
                return NotFound();
            }

            var queryAdapter =
                new GetApprovalPolicyDetailsResponseAdapter(
                    policy, _principalService,
                    _mapper);
            // The adapter uses the mapper and the principal service to build the response in the
            // request shape declared by the Swagger attribute.
            var response = await queryAdapter.ToResponse();

            return Ok(response);
        }

        /// <summary>
        /// Deletes an approval policy
        /// </summary>
        /// <param name="policyId"></param>
        /// <param name="authenticationContext"></param>
        [Route("{policyId}")]
        [OnlyGAPolicy]
        [HttpDelete]
        [SwaggerResponse(null)]
        public async Task<IHttpActionResult> Delete([FromUri]int policyId, [FromAccessToken] [OpenApiIgnore] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            var tenantId = _tenantService.GetTenantCachedInfo(authenticationContext.TenantGuid).DatabaseId;
            // This is the same ownership check as in GetPolicyDetails. The delete below runs only
            // when the fetched policy's tenant matches the caller's.
            if ((await _approvalsModule.ExecuteQuery(new GetApprovalPolicyDetailsQuery(policyId))).TenantId != tenantId)
            {
                return NotFound();
            }

            // The command takes only the policy id, so tenant scoping depends on the check above.
            await _approvalsModule.ExecuteCommand(new DeleteApprovalPolicyCommand(policyId));
            return Ok();
        }
    }
}

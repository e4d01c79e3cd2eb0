/*
 * Serves POST provisioning/requests/microsoft-team. It maps the caller's token to a tenant
 * database id and a user id, then submits a team provisioning command to the provisioning module.
 * It answers only after the approvals module can return an approval request for the new
 * provisioning request. A client that gets the 200 can therefore read the approval details
 * straight away. The class attributes apply the license, routing and tenant-user checks to the
 * endpoint.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using NJsonSchema.Annotations;
using NSwag.Annotations;
using MivaVex.Point.Approvals.Application.ApprovalRequests.GetApprovalRequestDetails;
using MivaVex.Point.Approvals.Application.Configuration;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Application.ResourceProvisionRequests.SubmitResourceProvisionRequest.MicrosoftTeams;
using MivaVex.Point.Provisioning.Domain.ValueObjects;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Application.Provisioning
{
    [LicenseStatus]
    [RoutePrefix("provisioning/requests")]
    [AllowAnyTenantUser]
    public class ResourceProvisionRequestsController : ApiController
    {
        private readonly ITenantService _tenantService;
        private readonly IProvisioningModule _provisioningModule;
        private readonly IApprovalsModule _approvalsModule;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;

        public ResourceProvisionRequestsController(
            ITenantService tenantService,
            IProvisioningModule provisioningModule, 
            IApprovalsModule approvalsModule,
            IPointSecurityContextFactory pointSecurityContextFactory)
        {
            _tenantService = tenantService;
            _provisioningModule = provisioningModule;
            _approvalsModule = approvalsModule;
            _pointSecurityContextFactory = pointSecurityContextFactory;
        }
        
        [Route("microsoft-team")]
        [HttpPost]
        [SwaggerResponse(null)]
        public async Task<IHttpActionResult> Publish([FromBody, NotNull] ProvisionMicrosoftTeamRequest request,
            [FromAccessToken, OpenApiIgnore] IPointAuthenticationContext authenticationContext)
        {
            // Comes before every other await in the action, so all later continuations run after
            // the context has been removed.
            await new SynchronizationContextRemover();

            // Both the command and the approval query use these ids: the tenant id scopes the
            // submission, and the user id is the submitter and the approval query's viewer.
            var ids = getCurrentUserAndTenantId(authenticationContext);
            
            // The returned requestId is the provisioning request's key, and the wait below needs
            // it to find the matching approval item.
            var requestId = await _provisioningModule.ExecuteCommand(new SubmitTeamsProvisionRequestCommand(ids.TenantId, ids.UserId, 
                request.TemplateId, request.IsPrivate, request.DisplayName, request.Description, request.Owners, request.Members));
            
            // Runs the approval lookup again until it returns details. A null result means the
            // approval request for this item does not exist yet. How often it retries and when it
            // stops are set by AsyncOperationAwaiter.
            await AsyncOperationAwaiter.WaitForConditionSatisfied(async () =>
            {
                var details = await _approvalsModule
                    .ExecuteQuery(new GetApprovalRequestDetailsForItemQuery(ProvisionResourceApprovableItemType.Value.Type, requestId, ids.UserId));
                return details != null;
            });
            
            return Ok();
        }
        
        /// <summary>
        /// Maps the token's tenant GUID to the cached tenant DatabaseId, then builds a security
        /// context from the controller's User principal and resolves that user within the tenant.
        /// The tuple gives the user first and the tenant second, and callers read it by name.
        /// </summary>
        private (int UserId, int TenantId) getCurrentUserAndTenantId(IPointAuthenticationContext authenticationContext)
        {
            var tenantGuid = authenticationContext.TenantGuid;
            
            var tenantId = _tenantService.GetTenantCachedInfo(tenantGuid).DatabaseId;
            
            var userId = _pointSecurityContextFactory.CreateSecurityContext(User).GetUser(tenantId).Id;

            return (userId, tenantId);
        }
    }
}

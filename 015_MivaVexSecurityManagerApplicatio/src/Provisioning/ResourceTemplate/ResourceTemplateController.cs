/*
 * Exposes CRUD endpoints for provisioning resource templates under provisioning/resource-template.
 * Each action resolves the tenant database id from the token's tenant GUID and, where a user is
 * needed, the current user from the controller's principal. It then sends a command or query to
 * the provisioning module, or to MediatR for delete. Create and Update share publishCore and
 * differ only in passing a null or a route template id. Listing templates first makes sure
 * approvals and provisioning are initialized for the tenant and user.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using MediatR;
using NJsonSchema.Annotations;
using NSwag.Annotations;
using MivaVex.Point.Provisioning.Application.Configuration;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.DeleteResourceTemplate;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.GetAllResourceTemplates;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.GetResourceTemplateDetails;
using MivaVex.Point.Provisioning.Application.ResourceTemplate.PublishResourceTemplate;
using MivaVex.Point.Provisioning.Domain.ResourceProvisionRequests;
using MivaVex.Point.Provisioning.Domain.ResourceTemplates.TemplateProperties;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Application.Provisioning.ResourceTemplate
{
    /// <summary>
    /// Is the request body for both Create and Update, and publishCore copies its fields into
    /// PublishResourceTemplateCommand.
    /// </summary>
    public class PublishResourceTemplateRequest
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public int? ApprovalPolicyId { get; set; }

        public int? PermissionsReviewPolicyId { get; set; }

        /// <summary>
        /// publishCore casts this directly to ResourceProvisionTypeEnum. A C# enum cast keeps any
        /// int, so a number outside the enum's members still reaches the command unchanged.
        /// </summary>
        public int ResourceType { get; set; }

        public System.Collections.Generic.List<int> MivaVexPolicies { get; set; }

        public System.Collections.Generic.List<TemplateProperty<object>> Properties { get; set; }

        public bool ShowWorkspace { get; set; }

        public string NamePrefix { get; set; }

        public string NameSuffix { get; set; }

        public bool SetIdRule { get; set; }
    }

    /// <summary>
    /// Covers template management. Delete, Create and Update also carry OnlyGAPolicy, while the two
    /// GET actions have only the class-level attributes.
    /// </summary>
    [LicenseStatus]
    [RoutePrefix("provisioning/resource-template")]
    [AllowAnyTenantUser]
    public class ResourceTemplateController : ApiController
    {
        private readonly ITenantService _tenantService;
        private readonly IMediator _mediator;
        private readonly IProvisioningModule _provisioningModule;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly IApprovalsAndProvisioningInitializer _approvalsAndProvisioningInitializer;
        
        public ResourceTemplateController(
            ITenantService tenantService,
            IMediator mediator, 
            IProvisioningModule provisioningModule,
            IPointSecurityContextFactory pointSecurityContextFactory, 
            IApprovalsAndProvisioningInitializer approvalsAndProvisioningInitializer)
        {
            _tenantService = tenantService;
            _mediator = mediator;
            _provisioningModule = provisioningModule;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _approvalsAndProvisioningInitializer = approvalsAndProvisioningInitializer;
        }
        
        /// <summary>
        /// Shares its route with Update and GetTemplateDetails and is told apart by the DELETE
        /// verb. It sends the command through MediatR with only the tenant id and the template id,
        /// so no user is resolved.
        /// </summary>
        [Route("{templateId}")]
        [OnlyGAPolicy]
        [HttpDelete]
        [SwaggerResponse(null)]
        public async Task<IHttpActionResult> Delete([FromUri] int templateId, [FromAccessToken, OpenApiIgnore] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            
            var tenantGuid = authenticationContext.TenantGuid;
            var tenantId = _tenantService.GetTenantCachedInfo(tenantGuid).DatabaseId;
                
            await _mediator.Send(new DeleteResourceTemplateCommand(tenantId, templateId));

            return Ok();
        }

        /// <summary>
        /// Sends a null template id to publishCore, and the command takes that as publishing a new
        /// template.
        /// </summary>
        [Route("")]
        [OnlyGAPolicy]
        [HttpPost]
        [SwaggerResponse(null)]
        public async Task<IHttpActionResult> Create(
            [FromBody, NotNull] PublishResourceTemplateRequest request,
            [FromAccessToken, OpenApiIgnore] IPointAuthenticationContext authenticationContex)
        {
            await publishCore(null, request, authenticationContex);

            return Ok();
        }
        
        /// <summary>
        /// Passes the template id from the route so the same publish command targets an existing
        /// template. It is a POST to the same route that Delete and GetTemplateDetails use.
        /// </summary>
        [Route("{templateId}")]
        [OnlyGAPolicy]
        [HttpPost]
        [SwaggerResponse(null)]
        public async Task<IHttpActionResult> Update([FromUri] int? templateId,
            [FromBody, NotNull] PublishResourceTemplateRequest request,
            [FromAccessToken, OpenApiIgnore] IPointAuthenticationContext authenticationContex)
        {
            await publishCore(templateId, request, authenticationContex);

            return Ok();
        }
        
        /// <summary>
        /// Resolves the tenant id here, and getCurrentUser resolves it again from the same GUID,
        /// before it builds the publish command. Its Ok result is discarded, because Create and
        /// Update each return their own Ok.
        /// </summary>
        private async Task<IHttpActionResult> publishCore(int? templateId, PublishResourceTemplateRequest request, IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();
            
            var tenantGuid = authenticationContext.TenantGuid;
            var tenantId = _tenantService.GetTenantCachedInfo(tenantGuid).DatabaseId;
            
            var user = getCurrentUser(authenticationContext);

            await _provisioningModule.ExecuteCommand(
                new PublishResourceTemplateCommand(
                    templateId, 
                    tenantId, 
                    request.Name, 
                    request.Description, 
                    request.ApprovalPolicyId, 
                    request.PermissionsReviewPolicyId, 
                    (ResourceProvisionTypeEnum) request.ResourceType,
                    request.Properties, 
                    request.MivaVexPolicies, 
                    request.NamePrefix, 
                    request.NameSuffix,
                    user.Id
                ));

            return Ok();
        }

        /// <summary>
        /// Passes the user id but no tenant id to the details query. withPreparedResource comes
        /// from the query string and is false when omitted.
        /// </summary>
        [Route("{templateId}")]
        [HttpGet]
        [SwaggerResponse(typeof(ResourceTemplateDetailsDto))]
        public async Task<IHttpActionResult> GetTemplateDetails([FromAccessToken, OpenApiIgnore] IPointAuthenticationContext authenticationContext, [FromUri]int templateId, bool withPreparedResource = false)
        {
            await new SynchronizationContextRemover();

            var user = getCurrentUser(authenticationContext);

            var result = await _provisioningModule.ExecuteQuery(
                new GetResourceTemplateDetailsQuery(templateId, user.Id, withPreparedResource)
            );

            return Ok(result);
        }
        
        /// <summary>
        /// Runs EnsureInitialization before the query, so the first listing for a tenant can set up
        /// the data the templates depend on. user.Guid.Value throws InvalidOperationException when
        /// the user has no Guid.
        /// </summary>
        [Route("")]
        [HttpGet]
        [SwaggerResponse(typeof(System.Collections.Generic.List<ResourceTemplateDto>))]
        public async Task<IHttpActionResult> GetAllTemplates([FromAccessToken, OpenApiIgnore] IPointAuthenticationContext authenticationContext)
        {
            await new SynchronizationContextRemover();

            var tenantId = _tenantService.GetTenantCachedInfo(authenticationContext.TenantGuid).DatabaseId;
            var user = getCurrentUser(authenticationContext);

            await _approvalsAndProvisioningInitializer.EnsureInitialization(tenantId, user.Id, user.Guid.Value);
            
            var resourceTemplatesDto = await _provisioningModule.ExecuteQuery(
                new GetAllResourceTemplatesQuery(tenantId)
            );
            
            // Only a null query result gives 404. An empty template list is returned as 200 with
            // an empty array.
            if (resourceTemplatesDto == null)
            {
                return NotFound();
            }
            
            return Ok(resourceTemplatesDto);
        }

        /// <summary>
        /// Resolves the current user within the token's tenant by building a security context from
        /// the controller's User principal.
        /// </summary>
        private Base.DTO.Users.UserDto getCurrentUser(IPointAuthenticationContext authenticationContext)
        {
            var tenantGuid = authenticationContext.TenantGuid;
            
            var tenantId = _tenantService.GetTenantCachedInfo(tenantGuid).DatabaseId;
            
            return _pointSecurityContextFactory.CreateSecurityContext(User).GetUser(tenantId);
        }
    }
}

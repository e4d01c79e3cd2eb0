/*
 * Denies an action with 403 Forbidden unless the caller has global write access in the tenant's
 * database. It casts the request principal to PointClaimsPrincipal, builds a security context from
 * it, looks up the tenant's database id from cached tenant info, and reads the base permissions
 * for that database.
 */
using System.Net;
using System.Net.Http;
using System.Security.Principal;
using System.Web.Http.Controllers;
using MivaVex.SecurityManager.Application.ApiControllers.Attributes.Contracts;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
    public class GAPolicyActionFilter : IActionFilter<OnlyGAPolicyAttribute>
    {
        private readonly IPointSecurityContextFactory _securityContextFactory;
        private readonly ITenantService _tenantService;

        public GAPolicyActionFilter(IPointSecurityContextFactory securityContextFactory,
            ITenantService tenantService)
        {
            _securityContextFactory = securityContextFactory;
            _tenantService = tenantService;
        }

        public void OnActionExecuting(OnlyGAPolicyAttribute attribute, HttpActionContext context)
        {
            var principal = context.RequestContext.Principal as PointClaimsPrincipal;
            IPointSecurityContext securityContext = _securityContextFactory.CreateSecurityContext(principal);

            // The database id comes from cached tenant info keyed by the principal's tenant GUID,
            // so the permission check targets that tenant's database.
            int databaseId = _tenantService.GetTenantCachedInfo(principal.TenantGuid).DatabaseId;

            var basePermissions = securityContext.GetBasePermissions(databaseId);
            var hasGAPolicy =  basePermissions.HasGlobalWriteAccess;

            // Denial is signalled only by setting Response on the context; nothing is thrown, and
            // when access is granted Response is left as it was.
            if (!hasGAPolicy)
                context.Response = new HttpResponseMessage(HttpStatusCode.Forbidden);
        }
    }
}

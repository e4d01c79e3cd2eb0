/*
 * Web API authorization filter that authenticates each request from its bearer token and requires
 * the caller to hold some base permission in their tenant. Anonymous actions pass through
 * untouched. Otherwise the JWT is validated into a PointClaimsPrincipal, which becomes the request
 * principal so that later binders such as FromAccessToken can read it. Endpoints marked
 * AllowAnyTenantUser then proceed. The rest resolve the tenant's database id from the tenant cache
 * and check base permissions through a security context. Every failure is returned as an error
 * response rather than thrown, so the action is never invoked.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Web.Http.Results;
using MivaVex.SecurityManager.Application.Security;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.AuthPolicies;
using MivaVex.SecurityManager.Base.DTO.RbsConfiguration;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MediatR;
using Microsoft.IdentityModel.Tokens;

namespace MivaVex.SecurityManager.Application.ApiControllers.Attributes
{
  public class DynamicPolicyAttribute : AuthorizeAttribute
  {
  }

  /// <summary>
  /// Filter with injected services; each request runs the sequence: anonymous check, token
  /// validation, principal assignment, tenant-user bypass, permission check.
  /// </summary>
  public class DynamicPolicyActionFilter : IAuthorizationFilter
  {
    private readonly ITenantService _tenantService;
    private readonly IPointSecurityContextFactory _securityContextFactory;

    private readonly IJwtValidator _jwtValidator;

    public DynamicPolicyActionFilter(IPointSecurityContextFactory securityContextFactory,
                                     ITenantService tenantService,
                                     IJwtValidator jwtValidator)
    {
      _securityContextFactory = securityContextFactory;
      _tenantService = tenantService;
      _jwtValidator = jwtValidator;
    }

    /// <summary>
    /// Lets several instances of this filter apply to the same action.
    /// </summary>
    public bool AllowMultiple => true;

    public Task<HttpResponseMessage> ExecuteAuthorizationFilterAsync(HttpActionContext actionContext, CancellationToken cancellationToken, Func<Task<HttpResponseMessage>> continuation)
    {
      // Only the action's own AllowAnonymous attribute is read here, not the controller's.
      var allowAnonymous = actionContext.ActionDescriptor.GetCustomAttributes<AllowAnonymousAttribute>().Any();
      if (allowAnonymous)
      {
        return continuation();
      }

      PointClaimsPrincipal pointPrincipal = null;

      try
      {
        // A request without an Authorization header makes this access throw, which the general
        // catch below turns into a 400 TokenException.
        pointPrincipal = _jwtValidator.ValidateAndGetClaimsPrincipal(
          actionContext.Request.Headers.Authorization.Parameter);
      }
      catch (Exception e) when (e is SecurityTokenValidationException || e is System.IdentityModel.Tokens.SecurityTokenExpiredException)
      {
        LogManager.WriteException(e, "Error with token validation", doNotSendTelemetry: false);
        return Task.FromResult(actionContext.Request.CreateErrorResponse(
          HttpStatusCode.BadRequest,
          new TokenExpiredException()));
      }
      catch (Exception e)
      {
        LogManager.WriteException(e, "Error while checking authentication token", doNotSendTelemetry: false);
        return Task.FromResult(actionContext.Request.CreateErrorResponse(
          HttpStatusCode.BadRequest,
          new TokenException()));
      }
      
      // A validator that returns no principal without throwing yields 403.
      if (pointPrincipal is null)
      {
        return Task.FromResult(actionContext.Request.CreateErrorResponse(
                HttpStatusCode.Forbidden,
                new UnauthorizedApiException()));
      }

      // Set before the bypass check, so endpoints that allow any tenant user still see the
      // authenticated principal.
      actionContext.RequestContext.Principal = pointPrincipal;
      
      if (isAnyTenantUserExplicitlyAllowedOnEndpoint(actionContext))
      {
        return continuation();
      }

      var securityContext = _securityContextFactory.CreateSecurityContext(pointPrincipal);

      int tenantDatabaseId;
      // The token's tenant GUID selects the cached tenant entry, whose DatabaseId scopes the
      // permission lookup.
      tenantDatabaseId = _tenantService.GetTenantCachedInfo(pointPrincipal.TenantGuid).DatabaseId;
      
      var basePermissions = securityContext.GetBasePermissions(tenantDatabaseId);
      // A user with no base permission at all in this tenant gets 403 UnauthorizedApiException.
      if (!basePermissions.HasAnyBasePermission)
      {
        return Task.FromResult(actionContext.Request.CreateErrorResponse(
          HttpStatusCode.Forbidden,
          new UnauthorizedApiException()));      
      }

      return continuation();
    }

    private static bool isAnyTenantUserExplicitlyAllowedOnEndpoint(HttpActionContext actionContext)
    {
      var methodReturn = actionContext.ActionDescriptor.GetCustomAttributes<AllowAnyTenantUserAttribute>().Any();
      var controllerReturn = actionContext.ControllerContext.ControllerDescriptor.GetCustomAttributes<AllowAnyTenantUserAttribute>().Any();

      return controllerReturn || methodReturn;
    }
  }
}

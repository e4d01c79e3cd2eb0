/*
 * Runs a policy violation action under a security context and SharePoint authentication context
 * chosen by the entry point, then hands off to a subclass's executeInternalAction.
 * ExecuteUserAction first requires either a task for the violation or global write access. It
 * loads the violation and switches to an elevated, app-only context only when the user has neither
 * global write nor resource permission. ExecuteBackendAction always runs elevated, without
 * permission checks. The original user's context is built once in the constructor and also feeds
 * progress notifier state, so progress stays tied to the requesting user even in elevated runs.
 */
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Exceptions.Policies;
using MivaVex.SecurityManager.Business.Governance.Factories;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using System;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Policies.Actions
{
   internal abstract class PolicyActionManagerBase<TActionDTO> : IPolicyActionManager<TActionDTO>
      where TActionDTO : PolicyBaseActionDTO
   {
      private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
      /// <summary>
      /// Created from the action user in the constructor; subclasses read the real user's identity
      /// from it even when they receive an elevated context.
      /// </summary>
      protected readonly IPointSecurityContext _originalUserContext;
      protected readonly IPolicyActionProgressNotifierService _policyActionProgressNotifierService;
      protected readonly IPolicyEnforcementRepository _policyEnforcementRepository;
      protected readonly PolicyActionParameters _actionParam;

      /// <summary>
      /// Specifies if current user has enough rights to execute action (no need to elevate rights).
      /// </summary>
      /// <param name="policyViolationInfo">Violation info with resource id</param>
      /// <param name="pointUserSecurityContext">Point user security context</param>
      /// <returns></returns>
      protected abstract Task<bool> userHasPermissionsForResource(TActionDTO actionInfo, PolicyViolationInfo policyViolationInfo, IPointSecurityContext pointUserSecurityContext);

      /// <summary>
      /// Abstract internal action execution.
      /// </summary>
      /// <param name="actionInfo">DTO for executed action</param>
      /// <param name="policyViolationInfo">Violation info with resource id</param>
      /// <param name="actionContext">Elevated user security context</param>
      /// <param name="authContext">ClientContext for action execution</param>
      /// <returns></returns>
      protected abstract Task executeInternalAction(TActionDTO actionInfo, PolicyViolationInfo policyViolationInfo, IPointSecurityContext actionContext, IPointAuthenticationContext authContext);

      internal PolicyActionManagerBase(PolicyActionParameters actionParams, IPointSecurityContextFactory pointSecurityContextFactory, 
         IPolicyEnforcementRepository policyEnforcementRepository, IPolicyActionProgressNotifierService policyActionProgressNotifierService)
      {
         _pointSecurityContextFactory = pointSecurityContextFactory;
         _policyEnforcementRepository = policyEnforcementRepository;
         _policyActionProgressNotifierService = policyActionProgressNotifierService;
         _actionParam = actionParams;
         // Must come after _actionParam is assigned, since it reads the user from it.
         _originalUserContext = _pointSecurityContextFactory.CreateSecurityContext(_actionParam.User);
      }

      /// <summary>
      /// Execute action requested by user.
      /// </summary>
      /// <param name="actionInfo">DTO of desired PolicyViolation action</param>
      /// <returns></returns>
      public async Task ExecuteUserAction(TActionDTO actionInfo)
      {
         var originalUser = _originalUserContext.GetUser(actionInfo.TenantId);

         // A null task id means this user has no task assigned for this violation.
         var userTaskId = await _policyEnforcementRepository.GetUserTaskForPolicyViolation(actionInfo.PolicyViolationId, originalUser.Id);
         var userHasGlobalWriteAccess = _originalUserContext.GetBasePermissions(actionInfo.TenantId).HasGlobalWriteAccess;

         // Either a task or global write access is enough to continue; only a user with neither is
         // rejected.
         if (userTaskId == null && userHasGlobalWriteAccess == false)
         {
            throw new PolicyViolationForbiddenException(actionInfo.PolicyViolationId, originalUser.Name);
         }

         var policyViolationInfo = await _policyEnforcementRepository.GetPolicyViolation(actionInfo.PolicyViolationId);

         var actionContext = _originalUserContext;
         var authContext = _actionParam.AuthenticationContext;

         // The `&&` short-circuit skips the resource check for users with global write access.
         // Elevation happens only when both tests fail; for example, a user with a task but no
         // resource permission runs elevated.
         if (userHasGlobalWriteAccess == false && await userHasPermissionsForResource(actionInfo, policyViolationInfo, _originalUserContext) == false)
         {
            //We inject new auth context to hold the app-only auth in case DTO implements multiple actions of different levels, so the initial authentication remains unchanged
            actionContext = _pointSecurityContextFactory.CreateElevatedSecurityContext(_actionParam.User);
            // Guid.Parse throws FormatException when TenantGuid is not a valid GUID string.
            authContext = PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(Guid.Parse(actionInfo.TenantGuid));
         }

         await executeInternalAction(actionInfo, policyViolationInfo, actionContext, authContext);
      }

      /// <summary>
      /// Execute action requested by policy engine.
      /// </summary>
      /// <param name="actionInfo">DTO of desired PolicyViolation action</param>
      /// <returns></returns>
      public async Task ExecuteBackendAction(TActionDTO actionInfo)
      {
         // Nothing reads _actionParam.AuthenticationContext here, which the service-user
         // constructor of PolicyActionParameters leaves null; an app-only context is always built
         // from the tenant GUID.
         var actionContext = _pointSecurityContextFactory.CreateElevatedSecurityContext(_actionParam.User);
         var authContext = PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(Guid.Parse(actionInfo.TenantGuid));

         var policyViolationInfo = await _policyEnforcementRepository.GetPolicyViolation(actionInfo.PolicyViolationId);

         await executeInternalAction(actionInfo, policyViolationInfo, actionContext, authContext);
      }

      protected PolicyViolationProgressNotifierInitialState createProgressNotifierInitialState(ProgressJobTypeEnum jobType, PolicyBaseActionDTO actionInfo)
      {
         // Progress state is always built with the original user context, never the elevated one.
         return new PolicyViolationProgressNotifierInitialState(actionInfo.TenantId, actionInfo.PolicyViolationId, jobType, actionInfo.Url, _originalUserContext);
      }
   }
}

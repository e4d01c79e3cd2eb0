/*
 * Common base for site lifecycle policy actions that work on the plain PolicyBaseActionDTO. It
 * holds a lifecycle management service factory and a site refresh service for subclasses. It lets
 * the requesting user act without elevation when their site permissions for the tenant cover the
 * violation's resource. It also builds a one-site lifecycle DTO from the action info.
 */
using MivaVex.SecurityManager.Base.DTO.Lifecycle;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.SPO;
using Microsoft.Online.SharePoint.TenantAdministration;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.DTO.Segments;
using MivaVex.SecurityManager.LogsStorage.Base;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Security.Principal;
using MivaVex.SecurityManager.Base.Telemetry;

namespace MivaVex.SecurityManager.Business.Policies.Actions
{
   internal abstract class LifecycleManagementActionManagerBase : PolicyActionManagerBase<PolicyBaseActionDTO>
   {
      protected readonly ILifecycleManagementServiceFactory _lifecycleManagementServiceFactory;
      protected readonly ISiteRefreshService _siteRefreshService;

      protected LifecycleManagementActionManagerBase(PolicyActionParameters actionParams, IPointSecurityContextFactory pointSecurityContextFactory, IPolicyEnforcementRepository policyEnforcementRepository, IPolicyActionProgressNotifierService policyActionProgressNotifierService, ILifecycleManagementServiceFactory lifecycleManagementServiceFactory, ISiteRefreshService siteRefreshService) : base(actionParams, pointSecurityContextFactory, policyEnforcementRepository, policyActionProgressNotifierService)
      {
         _lifecycleManagementServiceFactory = lifecycleManagementServiceFactory;
         _siteRefreshService = siteRefreshService;
      }

      /// <summary>
      /// The check is synchronous and wrapped in a completed task. It returns true when the tenant
      /// site permissions allow access to the violating resource id.
      /// </summary>
      protected override Task<bool> userHasPermissionsForResource(PolicyBaseActionDTO actionInfo, PolicyViolationInfo policyViolationInfo, IPointSecurityContext pointUserSecurityContext)
      {
         return Task.FromResult(pointUserSecurityContext.GetSitePermissions(actionInfo.TenantId).CanAccessObject(policyViolationInfo.ResourceId));
      }

      /// <summary>
      /// Always produces exactly one site entry, with the given id and state Normal, whatever the
      /// caller's action is. Tenant and URL are copied from the action info.
      /// </summary>
      protected BaseLifecycleActionDto mapActionDto(PolicyBaseActionDTO actionInfo, int siteId)
      {
         return new BaseLifecycleActionDto()
         {
            TenantId = actionInfo.TenantId,
            Url = actionInfo.Url,
            Sites = new List<SiteLifeCycleInfo>
            {
               new SiteLifeCycleInfo
               {
                  SiteId = siteId,
                  State = SiteStateEnum.Normal
               }
            }
         };
      }
   }
}

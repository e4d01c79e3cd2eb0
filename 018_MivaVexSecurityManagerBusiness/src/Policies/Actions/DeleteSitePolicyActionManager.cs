/*
 * Runs the delete lifecycle action on the site named by a policy violation, then reports the
 * affected sites and groups as deleted. The action settings and the violation's resource id are
 * mapped to a lifecycle DTO and passed through the progress notifier to the lifecycle service's
 * delete call. The notifier returns whether a provisioning job was queued along with the result.
 * The state change is reported only when no job was queued, using the site and group ids from that
 * result.
 */
using MivaVex.SecurityManager.Base.DTO.Lifecycle;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Factories;
using MivaVex.SecurityManager.SPO.Authentication;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Policies.Actions
{
    internal class DeleteSitePolicyActionManager : LifecycleManagementActionManagerBase
    {

        public DeleteSitePolicyActionManager(PolicyActionParameters actionParams,
                IPointSecurityContextFactory pointSecurityContextFactory,
                IPolicyEnforcementRepository policyEnforcementRepository,
                IPolicyActionProgressNotifierService policyActionProgressNotifierService,
                ILifecycleManagementServiceFactory lifecycleManagementServiceFactory,
                ISiteRefreshService siteRefreshService) :
            base(actionParams, pointSecurityContextFactory, policyEnforcementRepository, policyActionProgressNotifierService, lifecycleManagementServiceFactory, siteRefreshService)
        {
        }

        /// <summary>
        /// The lifecycle service is built for each call from the caller's authentication and
        /// security contexts, so deletion uses those credentials.
        /// </summary>
        protected override async Task executeInternalAction(PolicyBaseActionDTO actionInfo, PolicyViolationInfo policyViolationInfo, IPointSecurityContext actionContext, IPointAuthenticationContext authContext)
        {
            var mappedAction = mapActionDto(actionInfo, policyViolationInfo.ResourceId);
            var lifecycleManagementService = _lifecycleManagementServiceFactory.Create(authContext, actionContext);
            // The notifier runs the delete and returns a tuple made of a queued-job flag and the
            // lifecycle result with the affected site and group ids.
            var (isProvisioningJobQueued, actionResult) = await _policyActionProgressNotifierService.ExecuteActionWithResult<BaseLifecycleActionDto, Business.Services.Models.LifecycleManagementActionResult>(
                mappedAction,
                createProgressNotifierInitialState(Base.Enums.ProgressJobTypeEnum.SiteDelete, actionInfo),
                lifecycleManagementService.DeleteSite
                );

            // A queued job means the delete has not finished, so no state change is reported here.
            if (isProvisioningJobQueued)
            {
                return;
            }

            // Unlike the archive action, this step calls NotifySiteStateChanged and not
            // TriggerSiteRefresh, and it passes the Deleted state for every listed site and group
            // id.
            _siteRefreshService.NotifySiteStateChanged(new Base.DTO.TriggerSiteRefreshDTO
            {
                TenantId = actionInfo.TenantId,
                SiteIds = actionResult.SiteId.ToList(),
                GroupIds = actionResult.GroupDatabaseId.ToList(),
                NewState = Base.Enums.SiteStateEnum.Deleted
            });
        }
    }

}

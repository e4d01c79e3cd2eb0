/*
 * Runs the archive lifecycle action on the site named by a policy violation, then asks for a site
 * refresh that marks the affected sites and groups as archived. The violation's resource id and
 * the action settings are turned into a lifecycle DTO. The archive call goes through the progress
 * notifier, which reports progress and returns whether the work was queued as a provisioning job
 * together with the action result. The refresh is requested only when nothing was queued.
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
    internal class ArchiveSitePolicyActionManager : LifecycleManagementActionManagerBase
    {

        public ArchiveSitePolicyActionManager(PolicyActionParameters actionParams,
                IPointSecurityContextFactory pointSecurityContextFactory,
                IPolicyEnforcementRepository policyEnforcementRepository,
                IPolicyActionProgressNotifierService policyActionProgressNotifierService,
                ILifecycleManagementServiceFactory lifecycleManagementServiceFactory,
                ISiteRefreshService siteRefreshService) :
            base(actionParams, pointSecurityContextFactory, policyEnforcementRepository, policyActionProgressNotifierService, lifecycleManagementServiceFactory, siteRefreshService)
        {
        }

        /// <summary>
        /// The lifecycle service is created per call from the caller's authentication and security
        /// contexts, so the archive runs with those credentials.
        /// </summary>
        protected override async Task executeInternalAction(PolicyBaseActionDTO actionInfo, PolicyViolationInfo policyViolationInfo, IPointSecurityContext actionContext, IPointAuthenticationContext authContext)
        {
            var mappedAction = mapActionDto(actionInfo, policyViolationInfo.ResourceId);
            var lifecycleManagementService = _lifecycleManagementServiceFactory.Create(authContext, actionContext);
            // The notifier wraps the archive call and returns a tuple: a flag saying a
            // provisioning job was queued, and the lifecycle result holding the affected site and
            // group ids.
            var (isProvisioningJobQueued, actionResult) = await _policyActionProgressNotifierService.ExecuteActionWithResult<BaseLifecycleActionDto, Business.Services.Models.LifecycleManagementActionResult>(
                mappedAction,
                createProgressNotifierInitialState(Base.Enums.ProgressJobTypeEnum.SiteArchive, actionInfo),
                lifecycleManagementService.ArchiveSite
                );

            // When the work was queued as a job, there is no finished result to refresh yet, so
            // the method stops here.
            if (isProvisioningJobQueued)
            {
                return;
            }

            // Both the site ids and the group database ids from the result are copied into lists
            // so the refresh covers every affected site and group.
            await _siteRefreshService.TriggerSiteRefresh(new Base.DTO.TriggerSiteRefreshDTO
            {
                TenantId = actionInfo.TenantId,
                SiteIds = actionResult.SiteId.ToList(),
                GroupIds = actionResult.GroupDatabaseId.ToList(),
                NewState = Base.Enums.SiteStateEnum.Archived
            });
        }
    }

}

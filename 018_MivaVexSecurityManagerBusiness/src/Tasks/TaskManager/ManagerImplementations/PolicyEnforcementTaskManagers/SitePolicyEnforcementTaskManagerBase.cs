/*
 * Base for enforcement managers whose violations point at sites. It loads the sites for all
 * violations in one repository call, then has the subclass map each violation together with its
 * site, keeping the input order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;

namespace MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations.PolicyEnforcementTaskManagers
{
    public abstract class SitePolicyEnforcementTaskManagerBase : PolicyEnforcementTaskManagerBase
    {
        private readonly ISitesRepository _sitesRepository;
        
        protected abstract TaskDTO mapTask(PolicyViolationTaskInfo policyViolationTaskInfo, SiteInfoBase siteInfo);

        protected SitePolicyEnforcementTaskManagerBase(
            TaskCategoryEnum taskCategory,
            IPolicyEnforcementRepository policyEnforcementRepository,
            ISitesRepository sitesRepository) : base(taskCategory, policyEnforcementRepository) 
        {
            _sitesRepository = sitesRepository;
        }

        protected override async Task<IEnumerable<TaskDTO>> getFullTaskInformationInternal(IEnumerable<PolicyViolationTaskInfo> policyViolationTasks)
        {
            // The tenant is taken from the first violation and used for the whole batch, so all
            // violations are expected to share one tenant. An empty collection makes First throw
            // InvalidOperationException.
            var tenantId = policyViolationTasks.First().TenantId;
            var siteIds = policyViolationTasks.Select(x => x.ResourceId);
            var sites = await getSites(tenantId, siteIds);

            var tasks = new List<TaskDTO>();
            foreach (var policyViolationTask in policyViolationTasks)
            {
                // A violation whose ResourceId matches no returned site stops the whole batch,
                // with an exception naming the site and violation ids.
                sites.TryGetValue(policyViolationTask.ResourceId, out var siteInfo);
                if (siteInfo == null)
                {
                    throw new Exception($"Could not find site (id: {policyViolationTask.ResourceId}) " +
                                        $"for the policy violation (id: {policyViolationTask.PolicyViolationId}).");
                    
                }
                tasks.Add(mapTask(policyViolationTask, siteInfo));
            }
            return tasks;
        }

        protected async Task<Dictionary<int, SiteInfoBase>> getSites(int tenantId, IEnumerable<int> siteIds)
        {
            // Duplicate ids are removed before the query. The result is keyed by DatabaseId, so
            // the violations' ResourceId values must be site database ids, and two sites with the
            // same DatabaseId would make ToDictionary throw.
            return (await _sitesRepository.GetBasicSiteInfosAsync(tenantId, default, siteIds.Distinct().ToList()))
                .ToDictionary(x => x.DatabaseId, x => x);
        }
    }
}

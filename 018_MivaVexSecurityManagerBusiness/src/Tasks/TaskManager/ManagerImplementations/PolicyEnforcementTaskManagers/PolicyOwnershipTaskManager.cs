/*
 * Builds ownership-policy task DTOs for site violations. The minimum and maximum owners policies
 * share one DTO that also carries the owner count threshold, while orphaned groups get a DTO of
 * their own. Both DTOs take the site name as the resource name. Mapping goes through AutoMapper,
 * with an AfterMap step that fills in the extra fields.
 */
using System;
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.PolicyEnforcement;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base;

namespace MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations.PolicyEnforcementTaskManagers
{
    public class PolicyOwnershipTaskManager : SitePolicyEnforcementTaskManagerBase
    {
        private readonly IMapper _mapper;

        public PolicyOwnershipTaskManager(IPolicyEnforcementRepository policyEnforcementRepository,
            ISitesRepository sitesRepository, IMapper mapper) : 
            base(TaskCategoryEnum.PolicyOwnership, policyEnforcementRepository, sitesRepository)
        {
            _mapper = mapper;
        }

        /// <summary>
        /// Min and max owners map to the same DTO. Any policy type other than the three listed
        /// throws ArgumentException.
        /// </summary>
        protected override TaskDTO mapTask(PolicyViolationTaskInfo policyViolationTaskInfo, SiteInfoBase siteInfo)
        {
            switch (policyViolationTaskInfo.PolicyType)
            {
                case PolicyTypeEnum.MinOwnersPerSite:
                case PolicyTypeEnum.MaxOwnersPerSite:
                    return mapToMinMaxOwnersPolicyEnforcementTask(policyViolationTaskInfo, siteInfo);
                case PolicyTypeEnum.OrphanedGroups:
                    return mapToOrphanedGroupsPolicyEnforcementTask(policyViolationTaskInfo, siteInfo);
                default:
                    throw new ArgumentException(string.Format("Unhandled policy type {0}", policyViolationTaskInfo.PolicyType));
            }
        }
        
        private MinMaxOwnersPolicyEnforcementTaskDTO mapToMinMaxOwnersPolicyEnforcementTask(PolicyViolationTaskInfo policyViolationTaskInfo, SiteInfoBase siteInfo)
        {
            return _mapper.Map<PolicyViolationTaskInfo, MinMaxOwnersPolicyEnforcementTaskDTO>(policyViolationTaskInfo, opt => opt.AfterMap((src, dest) =>
            {
                dest.ResourceDisplayName = siteInfo.SiteName;
                // The threshold comes from the policy's options JSON, which is parsed again for
                // every mapped task. It is read as NumberOfOwners for both the minimum and the
                // maximum policy.
                dest.OwnersCountThreshold = PolicyOptions.GetOptionsFromJson<GroupOwnersPolicyOptions>(policyViolationTaskInfo.PolicyOptionsJson).NumberOfOwners;
            }));
        }

        private OrphanedGroupsPolicyEnforcementTaskDTO mapToOrphanedGroupsPolicyEnforcementTask(PolicyViolationTaskInfo policyViolationTaskInfo, SiteInfoBase siteInfo)
        {
            // Orphaned groups need no threshold, so only the site name is added.
            return _mapper.Map<PolicyViolationTaskInfo, OrphanedGroupsPolicyEnforcementTaskDTO>(policyViolationTaskInfo, opt => opt.AfterMap((src, dest) =>
            {
                dest.ResourceDisplayName = siteInfo.SiteName;
            }));
        }
    }
}

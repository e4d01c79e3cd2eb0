/*
 * Turns external user account expiration violations into task DTOs. AutoMapper copies the
 * violation's fields, and the principal's display name, passed in by the base class, becomes the
 * resource name.
 */
using System;
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.PolicyEnforcement;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base;

namespace MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations.PolicyEnforcementTaskManagers
{
    public class PolicyExternalUsersExpirationTaskManager : UserPolicyEnforcementTaskManagerBase
    {
        private readonly IMapper _mapper;

        public PolicyExternalUsersExpirationTaskManager(IPolicyEnforcementRepository policyEnforcementRepository,
            IPrincipalRepository principalRepository, IMapper mapper) : 
            base(TaskCategoryEnum.PolicyExternalUsersExpiration, policyEnforcementRepository, principalRepository)
        {
            _mapper = mapper;
        }
        
        /// <summary>
        /// The base calls this hook for each violation, together with the violation's principal.
        /// Only UserExternalAccountExpiration is handled; any other policy type that reaches this
        /// category throws ArgumentException.
        /// </summary>
        protected override TaskDTO createTask(PolicyViolationTaskInfo policyViolationTaskInfo, PrincipalInfo principalInfo)
        {
            switch (policyViolationTaskInfo.PolicyType)
            {
                case PolicyTypeEnum.UserExternalAccountExpiration:
                    return mapToExternalUserExpirationPolicyEnforcementTask(policyViolationTaskInfo, principalInfo);
                default:
                    throw new ArgumentException(string.Format("Unhandled policy type {0}", policyViolationTaskInfo.PolicyType));
            }
        }

        /// <summary>
        /// AfterMap runs after AutoMapper has copied the violation's fields. The display name set
        /// there therefore takes precedence over any value the mapping configuration gave that
        /// property.
        /// </summary>
        private ExternalUserExpirationPolicyEnforcementTaskDTO mapToExternalUserExpirationPolicyEnforcementTask(PolicyViolationTaskInfo policyViolationTaskInfo, PrincipalInfo principalInfo)
        {
            return _mapper.Map<PolicyViolationTaskInfo, ExternalUserExpirationPolicyEnforcementTaskDTO>(policyViolationTaskInfo, opt => opt.AfterMap((src, dest) =>
            {
                dest.ResourceDisplayName = principalInfo.DisplayName;
            }));
        }
    }
}

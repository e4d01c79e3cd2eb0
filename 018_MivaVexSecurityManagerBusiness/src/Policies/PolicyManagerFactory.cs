/*
 * Builds the policy manager that matches a policy type, handing each one the tenant, its typed
 * options and the shared repositories and services this factory holds. Callers either pass the
 * tenant and options directly, or pass a tenant id and a stored violation. In the second case the
 * tenant is loaded first, and the violation's own type and options then drive the same selection.
 * The factory holds only its injected dependencies, and each call constructs a new manager.
 */
using System;
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Policies.Actions;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.Policies.Managers;
using MivaVex.SecurityManager.Business.Policies.Managers.OrphanedGroupsAndTeamsPolicy;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.Policies
{
    public class PolicyManagerFactory : IPolicyManagerFactory
    {
        /// <summary>
        /// These dependencies are held only to be passed on to the managers created below; each
        /// manager type takes a different subset, in a different argument order.
        /// </summary>
        private readonly IPrincipalRepository _principalRepository;
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly ITenantRepository _tenantRepository;
        private readonly IPolicyActionManagerFactory _policyActionManagerFactory;
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly IAuditService _auditService;
        private readonly IMapper _mapper;
        private readonly IPolicyResolversService _policyResolversService;
        private readonly ISettingsService _settingsService;

        public PolicyManagerFactory(IPrincipalRepository principalRepository,
            IPolicyEnforcementRepository policyEnforcementRepository,
            ISitesRepository sitesRepository,
            ITenantRepository tenantRepository,
            IPolicyActionManagerFactory policyActionManagerFactory,
            IDateTimeProvider dateTimeProvider,
            IAuditService auditService,
            IPolicyResolversService policyResolversService,
            ISettingsService settingsService,
            IFileStorageRepository fileStorageRepository,
            IMapper mapper)
        {
            _principalRepository = principalRepository;
            _policyEnforcementRepository = policyEnforcementRepository;
            _sitesRepository = sitesRepository;
            _tenantRepository = tenantRepository;
            _policyActionManagerFactory = policyActionManagerFactory;
            _dateTimeProvider = dateTimeProvider;
            _policyResolversService = policyResolversService;
            _settingsService = settingsService;
            _auditService = auditService;
            _mapper = mapper;
        }

        /// <summary>
        /// Chooses the manager by policy type. The options are cast with as, so they must be of the
        /// subtype the chosen manager expects, for example GroupOwnersPolicyOptions for both
        /// owner-count policies; options of another subtype reach the manager as null rather than
        /// failing here.
        /// </summary>
        public IPolicyManager CreatePolicyManager(TenantInfo tenantInfo, PolicyTypeEnum policyType, PolicyOptions policyOptions)
        {
            switch (policyType)
            {
                // The minimum and maximum group owner policies share the same options type and the
                // same argument list, differing only in the manager class created.
                case PolicyTypeEnum.MinGroupOwners:
                    return new MinGroupOwnersPolicyManager(tenantInfo, policyOptions as GroupOwnersPolicyOptions, _policyEnforcementRepository, _principalRepository, _sitesRepository, _policyActionManagerFactory, _dateTimeProvider, _policyResolversService, _settingsService);
                case PolicyTypeEnum.MaxGroupOwners:
                    return new MaxGroupOwnersPolicyManager(tenantInfo, policyOptions as GroupOwnersPolicyOptions, _policyEnforcementRepository, _principalRepository, _sitesRepository, _policyActionManagerFactory, _dateTimeProvider, _policyResolversService, _settingsService);
                case PolicyTypeEnum.ExternalUsersExpiration:
                    return new ExternalUsersExpirationPolicyManager(tenantInfo, policyOptions as ExternalUsersExpirationPolicyOptions, _principalRepository, _policyEnforcementRepository, _policyActionManagerFactory, _dateTimeProvider, _policyResolversService, _settingsService);
                case PolicyTypeEnum.OrphanedGroupsAndTeams:
                    // Among these cases, the orphaned groups and teams manager is the one that
                    // also receives the audit service and the mapper.
                    return new OrphanedGroupsAndTeamsPolicyManager(tenantInfo, policyOptions as OrphanedGroupsAndTeamsPolicyOptions, _policyEnforcementRepository, _principalRepository, _sitesRepository, _dateTimeProvider, _auditService, _policyActionManagerFactory, _policyResolversService, _settingsService, _mapper);
                // A policy type with no case here, including a newly added enum value, throws
                // ArgumentOutOfRangeException carrying the unsupported value.
                default:
                    throw new ArgumentOutOfRangeException(nameof(policyType), policyType, null);
            }
        }

        /// <summary>
        /// Rebuilds the manager for an existing violation: the tenant is looked up by id, then the
        /// violation's stored type and options select the manager through the overload above, so
        /// the same casting rules apply.
        /// </summary>
        public IPolicyManager CreatePolicyManager(int tenantId, PolicyViolationInfo policyViolation)
        {
            var tenantInfo = _tenantRepository.GetTenantById(tenantId);
            return CreatePolicyManager(tenantInfo, policyViolation.Type, policyViolation.PolicyOptions);
        }
    }
}

/*
 * Creates the action manager for each kind of policy action. Dependencies are injected once into
 * the factory, and each manager gets the subset it needs plus the per-call PolicyActionParameters.
 * Each Create method builds a new instance. The per-user security context made in the base
 * constructor therefore belongs to that one call and its parameters.
 */
using Microsoft.Azure.Cosmos;
using MivaVex.SecurityManager.Base.Authentication.Jwt;
using MivaVex.SecurityManager.Base.DTO.Policies.Actions;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Governance.Factories;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Business.Services.Factories;

namespace MivaVex.SecurityManager.Business.Policies.Actions
{
   public class PolicyActionManagerFactory : IPolicyActionManagerFactory
   {
      private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
      private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
      private readonly IPolicyActionProgressNotifierService _policyActionProgressNotifierService;
      private readonly IUnifiedGroupManagerFactory _unifiedGroupManagerFactory;
      private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
      private readonly ISiteRefreshService _siteRefreshService;
      private readonly ILifecycleManagementServiceFactory _lifecycleManagementServiceFactory;
      /// <summary>
      /// Only used by the Azure AD user deletion manager.
      /// </summary>
      private readonly IPrincipalRepository _principalRepository;

      public PolicyActionManagerFactory(
         IPointSecurityContextFactory pointSecurityContextFactory,
         IPolicyEnforcementRepository policyEnforcementRepository,
         IPolicyActionProgressNotifierService policyActionProgressNotifierService,
         IUnifiedGroupManagerFactory unifiedGroupManagerFactory,
         IUnifiedGroupsRepository unifiedGroupsRepository,
         ISiteRefreshService siteRefreshService,
         ILifecycleManagementServiceFactory lifecycleManagementServiceFactory,
         IPrincipalRepository principalRepository)
      {
         _pointSecurityContextFactory = pointSecurityContextFactory;
         _policyEnforcementRepository = policyEnforcementRepository;
         _policyActionProgressNotifierService = policyActionProgressNotifierService;
         _unifiedGroupManagerFactory = unifiedGroupManagerFactory;
         _unifiedGroupsRepository = unifiedGroupsRepository;
         _siteRefreshService = siteRefreshService;
         _lifecycleManagementServiceFactory = lifecycleManagementServiceFactory;
         _principalRepository = principalRepository;
      }

      public IPolicyActionManager<GroupOwnersChangedPolicyActionDTO> CreateGroupOwnersPolicyActionManager(PolicyActionParameters actionParams)
      {
         // The repository is passed before the group manager factory, matching the order of the
         // GroupOwnersPolicyActionManager constructor rather than the field order here.
         return new GroupOwnersPolicyActionManager(actionParams, _pointSecurityContextFactory, _policyEnforcementRepository, _policyActionProgressNotifierService, _unifiedGroupsRepository, _unifiedGroupManagerFactory);
      }

      public IPolicyActionManager<PolicyBaseActionDTO> CreateArchiveSitePolicyActionManager(PolicyActionParameters actionParams)
      {
         // Archive and delete site managers take the same lifecycle service factory and site
         // refresh service.
         return new ArchiveSitePolicyActionManager(actionParams, _pointSecurityContextFactory, _policyEnforcementRepository, _policyActionProgressNotifierService, _lifecycleManagementServiceFactory, _siteRefreshService);
      }

      public IPolicyActionManager<PolicyBaseActionDTO> CreateDeleteSitePolicyActionManager(PolicyActionParameters actionParams)
      {
         return new DeleteSitePolicyActionManager(actionParams, _pointSecurityContextFactory, _policyEnforcementRepository, _policyActionProgressNotifierService, _lifecycleManagementServiceFactory, _siteRefreshService);
      }

      public IPolicyActionManager<PolicyBaseActionDTO> CreateDeleteUserFromAadPolicyActionManager(PolicyActionParameters actionParams)
      {
         // This manager gets the principal repository instead of the group or lifecycle
         // dependencies.
         return new DeleteUserFromAadPolicyActionManager(actionParams, _pointSecurityContextFactory, _policyEnforcementRepository, _policyActionProgressNotifierService, _principalRepository);
      }
   }
}

/*
 * Manages tenant policies: it reads and stores them through the policy repository, applies them to
 * sites, and holds the automated workflow settings. Incoming JSON options are turned into typed
 * option objects by deserializeOptions, which hands them to
 * getPolicyOptionsWithSpecificUsersAndRolesIds. That step registers any people-picker resolvers
 * with the principal repository and keeps only their principal IDs. The read path,
 * getPolicyOptionsWithSpecificUsers, does the reverse: it looks up the stored resolver IDs again
 * and maps them back into people-picker DTOs. Applying policies to sites runs through a
 * user-action helper, which reports progress to a notifier and turns any exception into a Failed
 * job state.
 */
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Policies;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Settings.AutomatedWorkflows;
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.DTO.Tasks.Policy;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks.TaskManager;
using MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class PolicyEnforcementService : IPolicyEnforcementService
    {
        private readonly IMapper _mapper;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        private readonly IPermissionsReviewPolicyService _permissionsReviewPolicyService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Held as the concrete manager type because UpdatePoliciesOnSites calls
        /// EnsurePermissionReviewSchedule on it.
        /// </summary>
        private readonly PermissionsReviewTaskManager _permissionsReviewTaskManager;
        public PolicyEnforcementService(IMapper mapper, IPrincipalRepository principalRepository, IPolicyEnforcementRepository policyEnforcementRepository, IPermissionsReviewPolicyService permissionsReviewPolicyService, ISettingsService settingsService, ITaskManagerFactory taskManagerFactory)
        {
            _mapper = mapper;
            _principalRepository = principalRepository;
            _policyEnforcementRepository = policyEnforcementRepository;
            _permissionsReviewPolicyService = permissionsReviewPolicyService;
            _settingsService = settingsService;
            // The explicit cast fails at construction if the factory returns a manager of another
            // type for the Tasks category.
            _permissionsReviewTaskManager = (PermissionsReviewTaskManager)taskManagerFactory.GetTaskManager(TaskCategoryEnum.Tasks);
        }

        /// <summary>
        /// With onlyEnabled left at false, the filter flag passed to the repository asks for every
        /// policy of the tenant.
        /// </summary>
        public Task<IEnumerable<PolicyInfo>> GetAllPolicies(int tenantId, bool onlyEnabled = false)
        {
            return _policyEnforcementRepository.GetAllPolicies(tenantId, onlyEnabled);
        }

        public async Task<PolicyOptionsDTO> GetPolicyOptions(int policyId)
        {
            var policyInfo = await _policyEnforcementRepository.GetPolicyInfo(policyId);
            // Stored options hold resolver principal IDs, so the policy has to be enriched with
            // principal details before it goes back as a DTO.
            return await getPolicyOptionsWithSpecificUsers(policyInfo);
        }

        public async Task CreatePolicy(int tenantId, PolicyTypeEnum type, JObject options)
        {
            // The enabled flag parsed from the options is discarded here. Only the options object
            // and its type reach the repository on creation.
            var (policyOptions, _) = await deserializeOptions(options, type, tenantId);

            await _policyEnforcementRepository.CreatePolicy(tenantId, type, policyOptions);
        }

        public async Task UpdatePolicy(int tenantId, int policyId, PolicyTypeEnum type, JObject options)
        {
            // On update the enabled flag is taken from the same JSON as the options and stored
            // alongside them.
            var (policyOptions, isEnabled) = await deserializeOptions(options, type, tenantId);

            await _policyEnforcementRepository.UpdatePolicy(policyId, type, isEnabled, policyOptions);
        }

        public Task DeletePolicy(int policyId)
        {
            return _policyEnforcementRepository.DeletePolicy(policyId);
        }

        public void UpdatePoliciesOnSites(UpdatePoliciesDto updatePoliciesDTO, IPointSecurityContext pointSecurityContext, IUserActionHelper userActionHelper)
        {
            // The private overload below is passed as the work delegate, so progress reporting and
            // job tracking use the initial state built here from the tenant, job type, URL and
            // security context.
            userActionHelper.ExecuteAction(
               updatePoliciesDTO,
               new ProgressNotifierInitialState(
                   updatePoliciesDTO.TenantId,
                    ProgressJobTypeEnum.UpdatePolicyEnforcement,
                   updatePoliciesDTO.Url,
                   pointSecurityContext),
               UpdatePoliciesOnSites);
        }

        private async Task UpdatePoliciesOnSites(UpdatePoliciesDto updatePoliciesDTO, IProgressNotifier progressNotifier)
        {
            // Wraps the notifier supplied by the user-action helper. Every start and finish event
            // for this job goes through this wrapper.
            var updateProgressNotifier = new UpdateOnlyNotifier(progressNotifier, true);
            updateProgressNotifier.OnJobStarted();
            // Exceptions are caught and logged rather than rethrown, so callers learn of failure
            // only through the final progress state.
            var hadErrors = false;

            try
            {
                // Every entry contributes its policy type, but only entries with a positive
                // PolicyId contribute an ID. For example, entries (GroupOwners, 5) and
                // (OrphanedResources, 0) give types [GroupOwners, OrphanedResources] and IDs [5].
                var policies = updatePoliciesDTO.UpdatePolicyEnforcement.Select(x => x.PolicyType).ToList();
                var policyIds = updatePoliciesDTO.UpdatePolicyEnforcement.Where(x => x.PolicyId > 0).Select(x => x.PolicyId).ToList();
                await _policyEnforcementRepository.UpdatePoliciesOnSites(updatePoliciesDTO.SiteIds, policies, policyIds);
                // A positive id applies that permissions-review policy, zero removes it from the
                // sites, and a negative id leaves permissions review untouched. Both changing
                // branches then refresh the tenant's review schedule so it matches the new
                // assignment.
                if (updatePoliciesDTO.PermissionReviewPolicyId > 0)
                {
                    await _permissionsReviewPolicyService.ApplyPermissionsReviewPolicyOnSite(updatePoliciesDTO.SiteIds, updatePoliciesDTO.PermissionReviewPolicyId);
                    await _permissionsReviewTaskManager.EnsurePermissionReviewSchedule(updatePoliciesDTO.TenantId);
                }
                else if (updatePoliciesDTO.PermissionReviewPolicyId == 0)
                {
                    await _permissionsReviewPolicyService.RemovePermissionsReviewPolicyOnSite(updatePoliciesDTO.SiteIds);
                    await _permissionsReviewTaskManager.EnsurePermissionReviewSchedule(updatePoliciesDTO.TenantId);
                }

            }
            catch (Exception e)
            {
                hadErrors = true;
                LogManager.WriteException(e);
            }

            // Reached on every path because the try block catches all exceptions, so the job is
            // always closed as Success or Failed.
            updateProgressNotifier.OnJobFinished(null, hadErrors ? ProgressActionStateEnum.Failed : ProgressActionStateEnum.Success);
        }

        private async Task<(PolicyOptions, bool)> deserializeOptions(JObject optionsJson, PolicyTypeEnum policyType, int tenantId)
        {
            // Each policy type is parsed into its own DTO and domain option class. The tuple's
            // bool carries the DTO's IsEnabled value, which the option object does not receive
            // through this method.
            switch (policyType)
            {
                // GroupOwners and GroupExpiration share the same DTO and option types.
                case PolicyTypeEnum.GroupOwners:
                case PolicyTypeEnum.GroupExpiration:
                    // The JObject is serialized back to text and parsed again with Newtonsoft into
                    // the concrete DTO.
                    var groupOptionsDTO = JsonConvert.DeserializeObject<GroupOwnersPolicyOptionsDTO>(optionsJson.ToString());
                    var groupOptions = await getPolicyOptionsWithSpecificUsersAndRolesIds<GroupOwnersPolicyOptionsDTO, GroupOwnersPolicyOptions>(tenantId, groupOptionsDTO);
                    return (groupOptions, groupOptionsDTO.IsEnabled);
                case PolicyTypeEnum.ExternalUsersExpiration:
                    var externalUsersOptionsDTO = JsonConvert.DeserializeObject<ExternalUsersExpirationPolicyOptionsDTO>(optionsJson.ToString());
                    var externalUsersOptions = await getPolicyOptionsWithSpecificUsersAndRolesIds<ExternalUsersExpirationPolicyOptionsDTO, ExternalUsersExpirationPolicyOptions>(tenantId, externalUsersOptionsDTO);
                    return (externalUsersOptions, externalUsersOptionsDTO.IsEnabled);
                case PolicyTypeEnum.OrphanedResources:
                    var orphanedResourcesOptionsDTO = JsonConvert.DeserializeObject<OrphanedResourcesPolicyOptionsDTO>(optionsJson.ToString());
                    var orphanedResourcesOptions = await getPolicyOptionsWithSpecificUsersAndRolesIds<OrphanedResourcesPolicyOptionsDTO, OrphanedGroupsAndTeamsPolicyOptions>(tenantId, orphanedResourcesOptionsDTO);
                    return (orphanedResourcesOptions, orphanedResourcesOptionsDTO.IsEnabled);
                // Any other policy type throws, so create and update reject it before the
                // repository is called.
                default:
                    throw new ArgumentOutOfRangeException($"{nameof(deserializeOptions)}: unknown policy type");
            }
        }

        /// <summary>
        /// Chooses the mapping by policy type. Each typed branch sets IsEnabled from the policy
        /// record, while the final fallback maps only the base options and does not set it.
        /// </summary>
        private async Task<PolicyOptionsDTO> getPolicyOptionsWithSpecificUsers(PolicyInfo policy)
        {
            if (policy.Type == PolicyTypeEnum.ExternalUsersExpiration)
            {
                return await getExternalUsersExpirationPolicyOptions(policy);
            }

            if (policy.Type == PolicyTypeEnum.GroupOwners || policy.Type == PolicyTypeEnum.GroupExpiration)
            {
                // The cast assumes the stored options object matches the policy type. A mismatch
                // throws InvalidCastException.
                var groupOptions = (GroupOwnersPolicyOptions)policy.Options;

                // With no stored resolver IDs, the principal lookup is skipped and a plain mapping
                // is returned.
                if (groupOptions.SpecificResolversIds.IsNullOrEmpty())
                {
                    var options = _mapper.Map<GroupOwnersPolicyOptions, GroupOwnersPolicyOptionsDTO>(groupOptions);
                    options.IsEnabled = policy.IsEnabled;
                    return options;
                }

                var specificPrincipals = await _principalRepository.GetAllPrincipals(
                    policy.TenantId,
                    principalIds: groupOptions.SpecificResolversIds.ToList());

                // When resolvers are present this mapping also sets IsEnabled from the policy
                // record.
                return _mapper.Map<GroupOwnersPolicyOptions, GroupOwnersPolicyOptionsDTO>(
                    groupOptions,
                    opts
                        => opts.AfterMap((_, dest) =>
                        {
                            // Replaces whatever the base mapping produced for SpecificResolvers
                            // with the principals just fetched, converted to people-picker DTOs.
                            dest.SpecificResolvers = _mapper.Map<List<PeoplePickerPrincipalDTO>>(specificPrincipals);
                            dest.IsEnabled = policy.IsEnabled;
                        }));
            }

            if (policy.Type == PolicyTypeEnum.OrphanedResources)
            {
                var orphanedOptions = (OrphanedGroupsAndTeamsPolicyOptions)policy.Options;

                // Same shortcut as the group branch: no resolver IDs means no repository call.
                if (orphanedOptions.SpecificResolversIds.IsNullOrEmpty())
                {
                    var options = _mapper.Map<OrphanedGroupsAndTeamsPolicyOptions, OrphanedResourcesPolicyOptionsDTO>(orphanedOptions);
                    options.IsEnabled = policy.IsEnabled;
                    return options;
                }

                var specificPrincipals = await _principalRepository.GetAllPrincipals(
                    policy.TenantId,
                    principalIds: orphanedOptions.SpecificResolversIds.ToList());

                return _mapper.Map<OrphanedGroupsAndTeamsPolicyOptions, OrphanedResourcesPolicyOptionsDTO>(
                    orphanedOptions,
                    opts
                        => opts.AfterMap((_, dest) =>
                        {
                            dest.SpecificResolvers = _mapper.Map<List<PeoplePickerPrincipalDTO>>(specificPrincipals);
                            dest.IsEnabled = policy.IsEnabled;
                        }));
            }


            // Types without a dedicated branch get only the base mapping, with no resolver lookup.
            return _mapper.Map<PolicyOptionsDTO>(policy.Options);
        }

        /// <summary>
        /// External-user expiration is the only type here whose read path also resolves fallback
        /// resolvers. Both lists start empty, so a missing ID list maps to an empty DTO list.
        /// </summary>
        private async Task<PolicyOptionsDTO> getExternalUsersExpirationPolicyOptions(PolicyInfo policy)
        {
            var specificResolvers = new List<PrincipalInfo>();
            var fallbackResolvers = new List<PrincipalInfo>();

            var options = (ExternalUsersExpirationPolicyOptions)policy.Options;

            // Each ID list triggers its own repository query, scoped to the policy's tenant.
            if (!options.SpecificResolversIds.IsNullOrEmpty())
            {
                specificResolvers = await _principalRepository.GetAllPrincipals(
                    policy.TenantId,
                    principalIds: options.SpecificResolversIds.ToList());
            }

            if (!options.FallbackResolversIds.IsNullOrEmpty())
            {
                fallbackResolvers = await _principalRepository.GetAllPrincipals(
                    policy.TenantId,
                    principalIds: options.FallbackResolversIds.ToList());
            }

            return _mapper.Map<ExternalUsersExpirationPolicyOptions, ExternalUsersExpirationPolicyOptionsDTO>(
                options,
                opts
                    => opts.AfterMap((_, dest) =>
                    {
                        dest.SpecificResolvers = _mapper.Map<List<PeoplePickerPrincipalDTO>>(specificResolvers);
                        dest.IsEnabled = policy.IsEnabled;
                        // Fallback resolvers are assigned after the base mapping, so they override
                        // any value that mapping set.
                        dest.FallbackResolvers = _mapper.Map<List<PeoplePickerPrincipalDTO>>(fallbackResolvers);
                    }));
        }

        /// <summary>
        /// Turns a policy options DTO into its stored form. Resolvers chosen in a people picker are
        /// made to exist as principals, and only their principal IDs are kept.
        /// </summary>
        private async Task<TPolicyOptions> getPolicyOptionsWithSpecificUsersAndRolesIds<TPolicyOptionsDTO, TPolicyOptions>(int tenantId, TPolicyOptionsDTO policyOptionsDTO)
            where TPolicyOptionsDTO : PolicyOptionsDTO
            where TPolicyOptions : PolicyOptions
        {
            // Only when both resolver lists are null or empty is the repository skipped. Otherwise
            // EnsurePrincipals is called for both lists, even if one of them has no entries.
            if (policyOptionsDTO.SpecificResolvers.IsNullOrEmpty() &&
                policyOptionsDTO.FallbackResolvers.IsNullOrEmpty())
            {
                return _mapper.Map<TPolicyOptionsDTO, TPolicyOptions>(policyOptionsDTO);
            }

            // Each picker entry is mapped to the table-type DTO that EnsurePrincipals takes. The
            // returned infos supply the PrincipalID values used below.
            var specificResolversInfos = await _principalRepository.EnsurePrincipals(tenantId,
                _mapper.Map<IEnumerable<PeoplePickerPrincipalDTO>, IEnumerable<EnsurePrincipalTableTypeDTO>>(policyOptionsDTO.SpecificResolvers));

            var fallbackResolversInfos = await _principalRepository.EnsurePrincipals(tenantId,
               _mapper.Map<IEnumerable<PeoplePickerPrincipalDTO>, IEnumerable<EnsurePrincipalTableTypeDTO>>(policyOptionsDTO.FallbackResolvers));

            return _mapper.Map<TPolicyOptionsDTO, TPolicyOptions>(policyOptionsDTO,
                opts
                    => opts.AfterMap((_, dest) =>
                    {
                        // The ID lists are rebuilt from the returned principal infos, in the order
                        // the repository returns them. For example, two specific resolvers and no
                        // fallback resolvers give two specific IDs and an empty fallback list.
                        dest.SpecificResolversIds = specificResolversInfos.Select(p => p.PrincipalID).ToList();
                        dest.FallbackResolversIds = fallbackResolversInfos.Select(p => p.PrincipalID).ToList();
                    }));
        }

        public async Task<AutomatedWorkflowSettingsDTO> GetAutomatedWorkflowSettings(int tenantId)
        {
            // Both the workflow settings and the email settings are fetched before the null check,
            // so the email lookup happens even for a tenant with no stored settings.
            var settings = await _policyEnforcementRepository.GetAutomatedWorkflowSettings(tenantId);
            var emailConfigurationSettings = await _settingsService.GetEmailSettings(tenantId);

            // With no stored row, a default object carrying only the tenant id is returned instead
            // of null.
            if (settings is null)
            {
                settings = new AutomatedWorkflowSettingsDTO
                {
                    TenantId = tenantId
                };
            }

            // Always recomputed from the current email settings, so any IsEmailConfigured value
            // read from storage is overwritten.
            settings.IsEmailConfigured = EmailSettingsDto.IsValid(emailConfigurationSettings);

            return settings;
        }

        public Task InsertOrUpdateAutomatedWorkflowSettings(int tenantId, AutomatedWorkflowSettingsDTO automatedWorkflowSettings)
        {
            // The tenant id and DTO are passed straight through. Whether a row is inserted or
            // updated is decided by the repository.
            return _policyEnforcementRepository.InsertOrUpdateAutomatedWorkflowSettings(tenantId, automatedWorkflowSettings);
        }

        public async Task<AutomatedWorkflowPrecheckSettingsDTO> GetAutomatedWorkflowPrecheckSettings(int tenantId)
        {
            // The precheck reports only whether email is configured, without reading any workflow
            // settings.
            var emailConfigurationSettings = await _settingsService.GetEmailSettings(tenantId);
            return new AutomatedWorkflowPrecheckSettingsDTO
            {
                IsEmailConfigured = EmailSettingsDto.IsValid(emailConfigurationSettings)
            };

        }
    }
}

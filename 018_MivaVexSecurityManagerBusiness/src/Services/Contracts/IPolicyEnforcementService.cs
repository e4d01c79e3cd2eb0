/*
 * Declares tenant policy management: listing policies, reading their options, creating, updating
 * and deleting them, pushing policy updates to sites, and reading and saving automated workflow
 * settings. Policy options travel as an untyped Newtonsoft JObject paired with a PolicyTypeEnum.
 */
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.DTO.Policies;
using MivaVex.SecurityManager.Base.DTO.Settings;
using MivaVex.SecurityManager.Base.DTO.Settings.AutomatedWorkflows;
using MivaVex.SecurityManager.Base.DTO.Tasks.Policy;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.Policies;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IPolicyEnforcementService
    {
        /// <summary>
        /// onlyEnabled is optional and defaults to false when a caller passes only the tenant id.
        /// </summary>
        Task<IEnumerable<PolicyInfo>> GetAllPolicies(int tenantId, bool onlyEnabled = false);
        Task<PolicyOptionsDTO> GetPolicyOptions(int policyId);
        Task CreatePolicy(int tenantId, PolicyTypeEnum type, JObject options);
        Task UpdatePolicy(int tenantId, int policyId, PolicyTypeEnum type, JObject options);
        Task DeletePolicy(int policyId);
        /// <summary>
        /// The only synchronous member. It takes the security context and a user action helper as
        /// arguments instead of a progress notifier.
        /// </summary>
        void UpdatePoliciesOnSites(UpdatePoliciesDto updatePoliciesDTO, IPointSecurityContext pointSecurityContext, IUserActionHelper userActionHelper);

        Task<AutomatedWorkflowSettingsDTO> GetAutomatedWorkflowSettings(int tenantId);
        Task InsertOrUpdateAutomatedWorkflowSettings(int tenantId, AutomatedWorkflowSettingsDTO automatedWorkflowSettings);
        Task<AutomatedWorkflowPrecheckSettingsDTO> GetAutomatedWorkflowPrecheckSettings(int tenantId);
    }
}

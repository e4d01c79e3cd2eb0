/*
 * Persistence for permissions-review policies: tenant policy lists, create, edit and delete,
 * enable state, applying policies to sites, reviewer enablement per site, tenant-wide review
 * options and default policy, and reviewer and blacklist lookups. Every member is asynchronous and
 * none takes a CancellationToken.
 */
namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using MivaVex.SecurityManager.Base.DTO.Tasks;
    using MivaVex.SecurityManager.Base.DTO.Tasks.Policy;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;

    public interface IPermissionsReviewPolicyRepository
    {
        Task<IEnumerable<PermissionsReviewPoliciesDTO>> GetPermissionsReviewPolicies(int tenantId);

        Task InsertPolicy(CreateEditPolicyActionDto createEditPolicyActionData);

        Task UpdatePolicy(CreateEditPolicyActionDto createEditPolicyActionData);

        /// <summary>
        /// The nullable nextReviewDateTime lets a policy be stored with no next review date.
        /// </summary>
        Task UpdatePermissionsReviewPolicyNextReviewDate(int policyId, System.DateTime? nextReviewDateTime);

        Task DeletePolicies(DeletePolicyActionDto deletePolicyActionDto);

        Task SetPermissionsReviewPoliciesState(ChangePoliciesStateDTO changePoliciesStateDTO);

        Task DisableUsersAsReviewersOnSite(ChangeUsersAsReviewersActionDTO usersOnSite);

        Task EnableUsersAsReviewersOnSite(ChangeUsersAsReviewersActionDTO usersOnSite);

        /// <summary>
        /// Tenant-wide state switch taking a bool and the acting principal id, unlike
        /// SetPermissionsReviewPoliciesState, which takes a DTO.
        /// </summary>
        Task SetAllPermissionReviewPoliciesStates(int tenantId, bool isEnabled, int modifiedByPrincipalId);

        Task ApplyPermissionsReviewPolicyOnSite(List<int> siteIds, int policyId);

        /// <summary>
        /// Removal takes only site ids and no policy id, unlike ApplyPermissionsReviewPolicyOnSite.
        /// </summary>
        Task RemovePermissionsReviewPolicyOnSite(List<int> siteIds);

        Task<IEnumerable<PermissionReviewSitePolicyDTO>> GetPermissionsReviewSitesAndPolicies(int tenantId);

        Task<IEnumerable<SiteWithPolicy>> GetSitesWithPolicy(int tenantId, bool isPolicyEnabled);

        Task SaveTriggeredPolicies(int reviewId, IEnumerable<int> policyIds);

        Task SetPermissionsReviewOptions(PermissionsReviewOptionsDTO permissionsReviewOptionsDTO, int tenantId);

        Task<PermissionsReviewOptionsDTO> GetPermissionsReviewOptions(int tenantId);

        /// <summary>
        /// defaultPolicyId is nullable here and in GetDefaultPolicyId, so a tenant may have no
        /// default policy.
        /// </summary>
        Task SetDefaultPolicy(int tenantId, int? defaultPolicyId);

        Task<int?> GetDefaultPolicyId(int tenantId);

        Task<PermissionsReviewPolicyConfigDTO> GetPolicyConfigForSite(int siteId);

        /// <summary>
        /// These single-field setters sit beside SetPermissionsReviewOptions, which writes the
        /// whole options DTO.
        /// </summary>
        Task SetShouldSendReminder(int tenantId, bool shouldSendReminder);

        Task SetReviewDurationInDays(int tenantId, int reviewDuration);

        Task<IEnumerable<SiteBlacklistedPrincipal>> GetAllBlacklistedPrincipals(int tenantId);

        Task<bool> IsPolicyAppliedToActiveSites(int policyId);

        /// <summary>
        /// Both sideIds and roleTypes are passed as plain int sequences; roleTypes is not an enum.
        /// </summary>
        Task<IEnumerable<PermissionsReviewerEntry>> GetAllPermissionReviewers(int tenantId, IEnumerable<int> sideIds, IEnumerable<int> roleTypes);
    }
}

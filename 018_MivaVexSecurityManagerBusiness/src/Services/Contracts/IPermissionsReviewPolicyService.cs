/*
 * Declares the contract for permissions review policies. It covers creating, updating, deleting
 * and switching policies on or off, assigning them to sites, enabling or disabling users as
 * reviewers, and reading and writing tenant-wide review options. Operations driven by a user take
 * a DTO plus an IProgressNotifier. Tenant-level setters and queries take plain ids. Every member
 * returns a Task, so callers must await each call to see when it completes or fails.
 */
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.Policy;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IPermissionsReviewPolicyService
    {
        Task CreateNewPermissionsReviewPolicy(CreateEditPolicyActionDto createEditPolicyActionData, IProgressNotifier progressNotifier);
        Task UpdatePermissionsReviewPolicy(CreateEditPolicyActionDto createEditPolicyActionData, IProgressNotifier progressNotifier);
        Task DeletePermissionsReviewPolicies(DeletePolicyActionDto deletePolicyActionData, IProgressNotifier progressNotifier);
        Task SetPermissionsReviewPoliciesState(ChangePoliciesStateDTO changePolicyStateParams, IProgressNotifier progressNotifier);
        Task DisableUsersAsReviewersOnSite(ChangeUsersAsReviewersActionDTO usersOnSite, IProgressNotifier progressNotifier);
        Task EnableUsersAsReviewersOnSite(ChangeUsersAsReviewersActionDTO usersOnSite, IProgressNotifier progressNotifier);
        /// <summary>
        /// Takes the acting principal id apart from the tenant id, so the disable-all call records
        /// who made the change without needing a DTO.
        /// </summary>
        Task DisableAllPermissionReviewPoliciesStates(int tenantId, int modifiedByPrincipalId);
        /// <summary>
        /// Applies one policy id to a whole list of sites. The removal call below takes only site
        /// ids, so an assignment is cleared without naming the policy.
        /// </summary>
        Task ApplyPermissionsReviewPolicyOnSite(List<int> siteIds, int policyId);
        Task RemovePermissionsReviewPolicyOnSite(List<int> siteIds);
        /// <summary>
        /// The parameter name marks the date as UTC.
        /// </summary>
        Task<IEnumerable<PermissionsReviewPoliciesDTO>> GetPoliciesToTriggerOnDate(int tenantId, DateTime dateUtc);
        Task<IEnumerable<int>> GetSitesWithAssignedPolicies(int tenantId, IEnumerable<int> policyIds);
        /// <summary>
        /// Links a review id to a set of policy ids, pairing with the policies returned by
        /// GetPoliciesToTriggerOnDate.
        /// </summary>
        Task SaveTriggeredPolicies(int reviewId, IEnumerable<int> policyIds);
        Task<IEnumerable<PermissionsReviewPoliciesDTO>> GetPermissionsReviewPolicies(int tenantId);
        Task SetPermissionsReviewOptions(PermissionsReviewOptionsDTO permissionsReviewOptionsDTO, int tenantId);
        Task<IEnumerable<PermissionsReviewReviewersDTO>> GetPermissionsReviewReviewersFlattened(int tenantId);
        Task<PermissionsReviewSummaryDTO> GetPermissionsReviewSettingsSummary(int tenantId);
        Task<PermissionsReviewPolicyConfigDTO> GetPolicyConfigForSite(int siteId);
        Task<IEnumerable<PermissionReviewSitePolicyDTO>> GetPermissionsReviewSitesAndPolicies(int tenantId);
        /// <summary>
        /// Returns a nullable id, and SetDefaultPolicy also accepts null, so a tenant can have no
        /// default policy.
        /// </summary>
        Task<int?> GetDefaultPolicyId(int tenantId);
        Task<PermissionsReviewOptionsDTO> GetPermissionsReviewOptions(int tenantId);
        Task SetShouldSendReminder(int tenantId, bool shouldSendReminder);
        Task SetReviewDurationInDays(int tenantId, int reviewDuration);
        Task SetDefaultPolicy(int tenantId, int? defaultPolicyId);
    }
}

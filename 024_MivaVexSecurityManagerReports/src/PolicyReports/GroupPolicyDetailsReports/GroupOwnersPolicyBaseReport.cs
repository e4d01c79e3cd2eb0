/*
 * Loads the member list of the group connected to the site behind a selected policy violation,
 * shared by several group-owner policy reports. The tenant and violation come from the current
 * filters. The caller must hold global write access or have a task for that violation, and
 * otherwise loading throws. The violation's ResourceId is resolved to a group id, and that group's
 * memberships are fetched. The same membership data is then passed to filterAndMapViewModel for
 * the rows and to loadAdditionalData for the extra payload.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Reports.Base;
using System.Linq;
using System.Threading.Tasks;
using System;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;

namespace MivaVex.SecurityManager.Reports.PolicyReports.GroupPolicyDetailsReports
{
    public abstract class GroupOwnersPolicyBaseReport<TViewModel> : ReportBase<TViewModel, IEnumerable<TViewModel>, object>
        where TViewModel : GroupOwnersBasePolicyGridViewModel
    {
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        /// <summary>
        /// Exposed to derived reports so they can map membership data into their own row types.
        /// </summary>
        protected readonly IMapper _mapper;

        protected GroupOwnersPolicyBaseReport(ITenantRepository tenantRepository, IUnifiedGroupsRepository unifiedGroupsRepository, IPolicyEnforcementRepository policyEnforcementRepository, IMapper mapper) : base(tenantRepository)
        {
            // Every derived report renders as a list.
            ReportSettings.ControlType = ReportControlTypeEnum.List;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _policyEnforcementRepository = policyEnforcementRepository;
            _mapper = mapper;
        }

        protected override async Task<(IEnumerable<TViewModel>, object)> loadDataAndAdditionalDataInternal()
        {
            // FirstOrDefault yields 0 when a filter has no value.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var policyViolationId = _currentFilters.GetFilterValue<int>(BuiltinFilters.PolicyViolationFilter).FirstOrDefault();
            // With no user in the security context the id falls back to 0. It is used only for the
            // task lookup and the error message.
            var userId = _securityContext.GetUser(tenantId)?.Id ?? 0;

            var isAuthorizedWriteAdmin = _securityContext.GetBasePermissions(tenantId).HasGlobalWriteAccess;

            // Without global write access, any task the repository returns for this violation and
            // user grants access.
            if (!isAuthorizedWriteAdmin)
            {
                var userTask = await _policyEnforcementRepository.GetUserTaskForPolicyViolation(policyViolationId, userId);
                isAuthorizedWriteAdmin = userTask.HasValue;
            }

            if (!isAuthorizedWriteAdmin)
            {
                throw new Exception($"User {userId} doesn't have access for policy violation with id {policyViolationId}");
            }

            var policyViolation = await _policyEnforcementRepository.GetPolicyViolation(policyViolationId);
            var groupId = _unifiedGroupsRepository.GetUnifiedGroupIdByConnectedSiteId(policyViolation.ResourceId);

            // A site with no connected group stops the load with an exception.
            if (!groupId.HasValue)
            {
                throw new ArgumentOutOfRangeException($"Group for site with id {policyViolation.ResourceId} not found.");
            }

            // Setting DatabaseIdsWithPermissions to the single group restricts the fetch to that
            // group's memberships.
            var data = await _unifiedGroupsRepository.GetUnifiedGroupMembershipsAsync(tenantId, new PointUserGroupPermissions()
            {
                DatabaseIdsWithPermissions = new HashSet<int> { groupId.Value }
            }, _cancellationToken);

            return (filterAndMapViewModel(data), loadAdditionalData(data));
        }

        protected abstract IEnumerable<TViewModel> filterAndMapViewModel(IEnumerable<UnifiedGroupMembershipInfo> memberData);

        /// <summary>
        /// Returns null unless a derived report overrides it.
        /// </summary>
        protected virtual object loadAdditionalData(IEnumerable<UnifiedGroupMembershipInfo> memberData)
        {
            return null;
        }
    }
}

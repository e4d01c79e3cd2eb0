/*
 * Shows user details for a guest user expiration policy violation, with an access check run before
 * the inherited user-details loading. Callers with global write access pass straight through. Any
 * other caller must have a task on the violation named in the filter, or loading fails with an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Reports.UserReports;

namespace MivaVex.SecurityManager.Reports.PolicyReports.ExternalUsersExpiration
{
    [ReportDescriptor(ReportTypeEnum.ExternalUsersExpirationUserDetails, "Guest User Expiration Policy Violation User Details", "")]
    public class ExternalUsersExpirationPolicyUserDetailsReport : UserDetailsInfoReport
    {
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;

        public ExternalUsersExpirationPolicyUserDetailsReport(
            ITenantRepository tenantRepository, IPrincipalRepository principalRepository,
            IPolicyEnforcementRepository policyEnforcementRepository, IMapper mapper)
            : base(tenantRepository, principalRepository, mapper)
        {
            _policyEnforcementRepository = policyEnforcementRepository;
            // Set in the constructor so the flag is already in place when the inherited loader
            // runs.
            _isUserSecurityTrimmingDisabled = true;
        }

        protected override async Task<IEnumerable<UserDetailsGridViewModel>> loadDataInternal()
        {
            var tenantId =
                _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            // Without a violation filter value, the id is 0.
            var policyViolationId =
                _currentFilters.GetFilterValue<int>(BuiltinFilters.PolicyViolationFilter).FirstOrDefault();

            // A caller with no user record in this tenant is checked as user id 0.
            var userId = _securityContext.GetUser(tenantId)?.Id ?? 0;
            if (!_securityContext.GetBasePermissions(tenantId).HasGlobalWriteAccess)
            {
                // A null result means the user has no task on this violation.
                if (!(await _policyEnforcementRepository.GetUserTaskForPolicyViolation(policyViolationId, userId)).HasValue)
                {
                    throw new Exception($"User {userId} doesn't have access for policy violation with id {policyViolationId}");
                }
            }
            // Only reached when the access check passed or was not needed.
            return await base.loadDataInternal();
        }
    }
}

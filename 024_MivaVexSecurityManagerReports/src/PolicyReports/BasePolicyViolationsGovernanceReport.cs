/*
 * Builds a grid report of policy violations per policy type for one tenant. Derived reports call
 * GetPolicyViolations, whose flag picks open or completed tasks; it reads the tenant from the
 * current filters, asks the policy enforcement repository for a per-type summary, and returns one
 * row per policy type, with zero where the summary has no entry.
 */
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.PolicyReports
{
    public abstract class BasePolicyViolationsGovernanceReport<TViewModel> : MivaVex.SecurityManager.Reports.Base.ReportBase<TViewModel, IEnumerable<TViewModel>>
                                                                             where TViewModel : PolicyViolationsGovernanceGridViewModel
    {
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;

        protected BasePolicyViolationsGovernanceReport(ITenantRepository tenantRepository, IPolicyEnforcementRepository policyEnforcementRepository)
        : base(tenantRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.GridOrListReport;

            _policyEnforcementRepository = policyEnforcementRepository;
        }

        protected async Task<IEnumerable<PolicyViolationsGovernanceGridViewModel>> GetPolicyViolations(bool isActive)
        {
            // Only the first selected tenant is used; with no tenant selected, FirstOrDefault
            // passes 0.
            var tenant = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter);

            // Active means NotStarted or AwaitingApproval; inactive means Complete only.
            var taskStatus = 
                isActive ?
                new[] { TaskStatusEnum.NotStarted, TaskStatusEnum.AwaitingApproval}
                : new[] { TaskStatusEnum.Complete };

            var result = await _policyEnforcementRepository.GetPolicyViolationsSummary(tenant.FirstOrDefault(),
                taskStatus);

            // A PolicyType repeated in the summary would make ToDictionary throw.
            var dictionaryResult = result.ToDictionary(x => x.PolicyType);

            var list = new List<PolicyViolationsGovernanceGridViewModel>();
            // Distinct drops enum names that share one numeric value, so each value yields at most
            // one row.
            foreach (PolicyTypeEnum type in Enum.GetValues(typeof(PolicyTypeEnum)).Cast<PolicyTypeEnum>().Distinct())
            {
                if (type != PolicyTypeEnum.SiteConfigurationPolicy_BrokenPermissions)
                {
                    // Types missing from the summary still get a row with ImpactedResources 0.
                    list.Add(new PolicyViolationsGovernanceGridViewModel
                    {
                        PolicyType = (PolicyTypeEnum)type,
                        ImpactedResources = dictionaryResult.ContainsKey(type) ? dictionaryResult[type].ImpactedResources : 0,
                        DatabaseId = (int)type
                    });
                }
            }

            return list.OrderBy(x => x.Name);
        }
    }
}

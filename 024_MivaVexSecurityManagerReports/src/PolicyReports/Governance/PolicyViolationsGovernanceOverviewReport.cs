/*
 * Defines the overview variant of the policy violations governance report. Loading comes entirely
 * from BasePolicyViolationsGovernanceReport, and this class differs from the history variant only
 * in passing true to GetPolicyViolations.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.PolicyReports.Governance
{
    /// <summary>
    /// Tagged with the GlobalWrite permission and registered under the overview report type with
    /// its display title.
    /// </summary>
    [ReportSecurity(PointRBSBasePermissionsEnum.GlobalWrite)]
    [ReportDescriptor(ReportTypeEnum.OrphanedSites_PolicyViolationsOverview, "Policy Violations")]
    public class PolicyViolationsGovernanceOverviewReport : BasePolicyViolationsGovernanceReport<PolicyViolationsGovernanceGridViewModel>
    {
        public PolicyViolationsGovernanceOverviewReport(ITenantRepository tenantRepository, IPolicyEnforcementRepository policyEnforcementRepository) : base(tenantRepository, policyEnforcementRepository)
        {
        }

        protected override Task<IEnumerable<PolicyViolationsGovernanceGridViewModel>> loadDataInternal()
        {
            // Delegates to the shared base loader; the true flag is the only thing this class
            // decides.
            return GetPolicyViolations(true);
        }
    }
}

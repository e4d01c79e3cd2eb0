/*
 * Defines the history variant of the policy violations governance report. Loading comes entirely
 * from BasePolicyViolationsGovernanceReport, and this class differs from the overview variant only
 * in passing false to GetPolicyViolations.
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
    /// Tagged with the GlobalWrite permission and registered under the history report type with its
    /// display title.
    /// </summary>
    [ReportSecurity(PointRBSBasePermissionsEnum.GlobalWrite)]
    [ReportDescriptor(ReportTypeEnum.OrphanedSites_PolicyViolationsHistory, "Policy Violations History")]
    public class PolicyViolationsGovernanceHistoryReport : BasePolicyViolationsGovernanceReport<PolicyViolationsGovernanceGridViewModel>
    {
        public PolicyViolationsGovernanceHistoryReport(ITenantRepository tenantRepository, IPolicyEnforcementRepository policyEnforcementRepository) : base(tenantRepository, policyEnforcementRepository)
        {
        }

        protected override Task<IEnumerable<PolicyViolationsGovernanceGridViewModel>> loadDataInternal()
        {
            // Delegates to the shared base loader; the false flag is the only thing this class
            // decides.
            return GetPolicyViolations(false);
        }
    }
}

/*
 * Lists active policy violations. Setting IsHistory to false makes the shared base loader keep
 * only violations whose status still equals the enum default. Filtering, reviewers and columns all
 * come from that base class.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.PolicyReports.Governance.Details
{
    [ReportDescriptor(ReportTypeEnum.PolicyViolationDetails, "Active Policy Violations", "")]
    [MivaVex.SecurityManager.Reports.Utilities.Attributes.ReportSecurity(MivaVex.SecurityManager.Base.Enums.PointRBSBasePermissionsEnum.ServicesToolsProcessReadWrite)]
    public class PolicyViolationsDetailsReport : BasePolicyViolationsDetailsReport<PolicyViolationDetailsGridViewModel>
    {
        public PolicyViolationsDetailsReport(ITenantRepository tenantRepository,
            IPolicyEnforcementRepository policyEnforcementRepository, IMapper mapper) : base(tenantRepository,
            policyEnforcementRepository, mapper)
        {
        }

        /// <summary>
        /// Selects the unresolved side of the status filter in the base loader.
        /// </summary>
        public override bool IsHistory => false;
    }
}

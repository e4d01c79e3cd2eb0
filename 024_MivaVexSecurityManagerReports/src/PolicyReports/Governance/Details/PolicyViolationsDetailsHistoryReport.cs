/*
 * Lists resolved policy violations. Setting IsHistory to true makes the shared base loader keep
 * only violations whose status is not the enum default. Loading, filters, reviewers and columns
 * all come from that base class.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.PolicyReports.Governance.Details
{
    [ReportDescriptor(ReportTypeEnum.PolicyViolationHistoryDetails, "Policy Violation History", "")]
    [MivaVex.SecurityManager.Reports.Utilities.Attributes.ReportSecurity(MivaVex.SecurityManager.Base.Enums.PointRBSBasePermissionsEnum.ServicesToolsProcessReadWrite)]
    public class PolicyViolationsDetailsHistoryReport : BasePolicyViolationsDetailsReport<PolicyViolationHistoryDetailsGridViewModel>
    {
        public PolicyViolationsDetailsHistoryReport(ITenantRepository tenantRepository,
            IPolicyEnforcementRepository policyEnforcementRepository, IMapper mapper) : base(tenantRepository,
            policyEnforcementRepository, mapper)

        {
        }

        /// <summary>
        /// Selects the resolved, history side of the status filter in the base loader.
        /// </summary>
        public override bool IsHistory => true;
    }
}

/*
 * Provides the group-owners list for the minimum-owners policy on top of the shared base load. It
 * also overrides how the report state is set once loading ends.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.PolicyReports.GroupPolicyDetailsReports
{
    [ReportDescriptor(ReportTypeEnum.OrphanedTeamsGroups_PolicyMinOwners, "Group Owners")]
    public partial class MinGroupOwnersPolicyReport : GroupOwnersPolicyBaseReport<MinGroupOwnersPolicyGridViewModel>
    {
        public MinGroupOwnersPolicyReport(ITenantRepository tenantRepository, IUnifiedGroupsRepository unifiedGroupsRepository, IPolicyEnforcementRepository policyEnforcementRepository, IMapper mapper) : base(tenantRepository, unifiedGroupsRepository, policyEnforcementRepository, mapper)
        {
        }

        /// <summary>
        /// Both branches return the ReportState already in place, so whatever state the load
        /// produced, including EmptyResults, is kept as is.
        /// </summary>
        protected override ReportStateEnum setReportStateAfterLoad()
        {
            if (ReportState != ReportStateEnum.EmptyResults)
            {
                return ReportState;
            }

            return ReportStateEnum.EmptyResults;
        }
    }
}

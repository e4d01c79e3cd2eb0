/*
 * Provides the group-members list used for voting on an orphaned group or team policy, reusing the
 * shared base load. Access is checked for the selected violation, and the memberships of the
 * violation's connected group are fetched, with OrphanedGroupsAndTeamsPolicyVotingGridViewModel as
 * the row type.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.ReportModels.Tabs;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.SecurityManager.Reports.PolicyReports.GroupPolicyDetailsReports;

namespace MivaVex.SecurityManager.Reports.PolicyReports.OrphanedGroupsAndTeamsReports
{
    [ReportDescriptor(ReportTypeEnum.OrphanedTeamsGroups_PolicyVotingGroupMembers, "Group Members")]
    public partial class OrphanedGroupsAndTeamsPolicyVotingReport : GroupOwnersPolicyBaseReport<OrphanedGroupsAndTeamsPolicyVotingGridViewModel>
    {
        /// <summary>
        /// All dependencies go straight to the base constructor.
        /// </summary>
        public OrphanedGroupsAndTeamsPolicyVotingReport(ITenantRepository tenantRepository, IUnifiedGroupsRepository unifiedGroupsRepository, IPolicyEnforcementRepository policyEnforcementRepository, IMapper mapper) : base(tenantRepository, unifiedGroupsRepository, policyEnforcementRepository, mapper)
        {
        }

        /// <summary>
        /// Keeps the state already set after loading: either branch returns ReportState unchanged,
        /// so an empty membership list stays reported as EmptyResults.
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

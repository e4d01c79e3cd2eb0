/*
 * Picks the voting report's grid rows: every membership flagged IsMember becomes one mapped row,
 * and IsOwner plays no part in the choice.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;

namespace MivaVex.SecurityManager.Reports.PolicyReports.OrphanedGroupsAndTeamsReports
{
    public partial class OrphanedGroupsAndTeamsPolicyVotingReport
    {
        /// <summary>
        /// The group's members, one row each, to vote on.
        /// </summary>
        protected override IEnumerable<OrphanedGroupsAndTeamsPolicyVotingGridViewModel> filterAndMapViewModel(IEnumerable<UnifiedGroupMembershipInfo> memberData)
        {
            // A membership flagged only as owner, without IsMember, gets no row.
            return memberData.Where(x => x.IsMember).Select(x => _mapper.Map<OrphanedGroupsAndTeamsPolicyVotingGridViewModel>(x)).ToList();
        }
    }
}

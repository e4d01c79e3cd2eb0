/*
 * Checks the vote results report for an orphaned groups and teams policy violation. The tenant and
 * violation filters (7 and 3) select the task details from a mocked violation service, whose
 * timeline holds one archive vote by Alice. The expected rows show the vote counted under its own
 * vote type, while a vote type nobody chose still gets a row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Policies;
using MivaVex.SecurityManager.Base.DTO.Policies.Flow;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using MivaVex.SecurityManager.Business.Policies.Interfaces;
using MivaVex.SecurityManager.Reports.PolicyReports.OrphanedGroupsAndTeamsReports;
using Moq;
using Xunit;

namespace Security.Tests.Reports
{
    public class OrphanedGroupsAndTeamsPolicyVoteResultsReportTests
    {
        [Fact]
        public async Task AnArchiveVoteIsCountedOnTheArchiveRow()
        {
            var service = new Mock<IPolicyViolationService>();
            // Timeline uses a collection initializer, which adds to the list the DTO already
            // holds; it would throw if the DTO left Timeline null.
            service.Setup(s => s.GetPolicyViolationTaskDetails(7, 3, It.IsAny<IPointSecurityContext>()))
                .ReturnsAsync(new PolicyViolationInfoDTO
                {
                    Timeline = { new PolicyViolationTimelineVoteDTO { Type = PolicyLogTypeEnum.Vote, VoteType = OrphanedGroupsAndTeamsVoteActionTypeEnum.ArchiveResource, PrincipalDisplayName = "Alice" } }
                });
            var filters = new Mock<IFilters>();
            filters.Setup(f => f.GetFilterValue<int>(BuiltinFilters.TenantsFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>()))
                .Returns(new FilterValue<int>(7));
            filters.Setup(f => f.GetFilterValue<int>(BuiltinFilters.PolicyViolationFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>()))
                .Returns(new FilterValue<int>(3));
            var report = new OrphanedGroupsAndTeamsPolicyVoteResultsReport(null, service.Object, null);

            await report.LoadReportData(filters.Object, new Mock<IPointSecurityContext>().Object, CancellationToken.None);

            var rows = ((IEnumerable<OrphanedGroupsAndTeamsPolicyVoteResultsGridViewModel>)report.GetGeneratedReportData()).ToList();
            Assert.Equal(new[] { "Alice" }, rows.Single(r => r.VoteType == OrphanedGroupsAndTeamsVoteActionTypeEnum.ArchiveResource).VoterDisplayNames);
            // The delete row exists with zero votes, so rows are made per vote type, not per vote
            // cast.
            Assert.Equal(0, rows.Single(r => r.VoteType == OrphanedGroupsAndTeamsVoteActionTypeEnum.DeleteResource).Votes);
        }
    }
}

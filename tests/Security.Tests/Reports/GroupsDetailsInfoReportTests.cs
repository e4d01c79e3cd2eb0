/*
 * Checks how GroupsDetailsInfoReport decides whether the current user owns the selected group when
 * the user has only site read. The membership mock returns only the memberships of groups that the
 * given permissions allow, so the report receives owner rows for both visible groups. User 5 owns
 * group 2 only, and principal 9 owns group 1. The filters select tenant 7 and group 1, and the one
 * resulting row must not be marked as owned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using MivaVex.SecurityManager.Reports.GroupsAndTeamsReports;
using Moq;
using Xunit;

namespace Security.Tests.Reports
{
    public class GroupsDetailsInfoReportTests
    {
        /// <summary>
        /// A user without global write who may see groups 1 and 2 but owns only group 2 is not
        /// shown as owner of group 1: only group 1's memberships decide.
        /// </summary>
        [Fact]
        public async Task LoadReportData_IsNotOwnerWhenUserOwnsOnlyAnotherVisibleGroup()
        {
            var memberships = new[]
            {
                new UnifiedGroupMembershipInfo { GroupId = 1, PrincipalId = 9, IsOwner = true },
                new UnifiedGroupMembershipInfo { GroupId = 2, PrincipalId = 5, IsOwner = true },
            };
            var groups = new Mock<IUnifiedGroupsRepository>();
            // Group 1 belongs to tenant 7 and is active; the report asks for it by the id taken
            // from the groups filter.
            groups.Setup(g => g.GetUnifiedGroupByIdAsync(1, It.IsAny<CancellationToken>()))
                .ReturnsAsync(new UnifiedGroupData { ID = 1, TenantID = 7, State = SiteStateEnum.Active });
            // The repository returns the memberships of the groups in the permissions it is given.
            groups.Setup(g => g.GetUnifiedGroupMembershipsAsync(7, It.IsAny<PointUserGroupPermissions>(), It.IsAny<CancellationToken>()))
                .ReturnsAsync((int _, PointUserGroupPermissions p, CancellationToken __) => memberships.Where(m => p.CanAccessObject(m.GroupId)));
            var filters = new Mock<IFilters>();
            // The trailing flags are matched with It.IsAny, so every variant of the lookup returns
            // the same value.
            filters.Setup(f => f.GetFilterValue<int>(BuiltinFilters.TenantsFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>())).Returns(new FilterValue<int>(7));
            filters.Setup(f => f.GetFilterValue<int>(BuiltinFilters.GroupsFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>())).Returns(new FilterValue<int>(1));
            var security = new Mock<IPointSecurityContext>();
            security.Setup(s => s.GetBasePermissions(7)).Returns(new PointUserPermissionsBase { PointRolePermissions = PointRBSBasePermissionsEnum.SiteRead });
            // Current user id 5 matches only the owner of group 2.
            security.Setup(s => s.GetUser(7)).Returns(new UserDto { Id = 5 });
            // Both groups are visible, so the membership mock returns both owner rows and the
            // report has to pick by GroupId.
            security.Setup(s => s.GetGroupPermissions(7)).Returns(new PointUserGroupPermissions { DatabaseIdsWithPermissions = new HashSet<int> { 1, 2 } });
            var report = new GroupsDetailsInfoReport(null, groups.Object, null, null, AutoMapperConfig.ConfigureMapper());

            await report.LoadReportData(filters.Object, security.Object, CancellationToken.None);

            var row = Assert.Single((IEnumerable<GroupDetailsGridViewModel>)report.GetGeneratedReportData());
            // The single row is group 1, and user 5 is not among its owners.
            Assert.False(row.IsCurrentUserOwner);
        }
    }
}

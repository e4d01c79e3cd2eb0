/*
 * Checks that PermissionsReviewGroupMembershipReport lists only guests for a group whose site
 * follows a review policy scoped to guest members. Group 1 is connected to site collection 4,
 * which carries the policy and the last review (id 3, from the permissions review filter). The
 * group's memberships are one external guest and one internal member, and the audit log holds a
 * single owner-removal event that targets the internal member. The internal member must not appear
 * at all, whether as current or as removed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.Policy;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.Tasks.Policies;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using MivaVex.SecurityManager.Reports.Tasks;
using Moq;
using Xunit;

namespace Security.Tests.Reports
{
    public class PermissionsReviewGroupMembershipReportTests
    {
        /// <summary>
        /// Under a guests-only policy an internal member whose owner role was removed is not
        /// listed as a removed member.
        /// </summary>
        [Fact]
        public async Task LoadReportData_ListsNoInternalUserAsRemovedForGuestsOnlyPolicy()
        {
            var internalUser = Guid.NewGuid();
            var groups = new Mock<IUnifiedGroupsRepository>();
            // ConnectedSiteCollectionID 4 ties the group to the site whose policy and last review
            // are mocked below.
            groups.Setup(g => g.GetUnifiedGroupByIdAsync(1, It.IsAny<CancellationToken>())).ReturnsAsync(new UnifiedGroupData { ID = 1, ConnectedSiteCollectionID = 4 });
            groups.Setup(g => g.GetUnifiedGroupMembershipsAsync(7, It.IsAny<PointUserGroupPermissions>(), It.IsAny<CancellationToken>())).ReturnsAsync(new[]
            {
                new UnifiedGroupMembershipInfo { GroupId = 1, UserGuid = Guid.NewGuid(), Username = "guest", IsMember = true, IsExternalUser = true },
                new UnifiedGroupMembershipInfo { GroupId = 1, UserGuid = internalUser, Username = "ann", IsMember = true },
            });
            var policies = new Mock<IPermissionsReviewPolicyService>();
            // ReviewScope GuestMembers is the guests-only policy named in the summary.
            policies.Setup(p => p.GetPolicyConfigForSite(4)).ReturnsAsync(new PermissionsReviewPolicyConfigDTO { ReviewScope = ReviewScopeEnum.GuestMembers });
            var tasks = new Mock<ITaskRepository>();
            // Site 4 and review id 3 match the SiteCollectionsFilter and PermissionsReviewFilter
            // values set below.
            tasks.Setup(t => t.GetLastPermissionsReviewForSite(4, 3)).ReturnsAsync(new LastPermissionReviewForSite { ReviewPermissionsFrom = new DateTime(2026, 1, 1) });
            var audit = new Mock<IAuditService>();
            // The Target is a JSON array whose ID is "User_" followed by the internal member's
            // guid, so this owner-removal event names that member.
            audit.Setup(a => a.GetAuditReportData<GroupMembershipChangedAuditData, BaseQueryableProperties>(It.IsAny<BaseQueryableProperties>(), It.IsAny<CancellationToken>(), It.IsAny<int?>(), It.IsAny<bool>(), It.IsAny<FieldSelectorTypeEnum>()))
                .Returns(new List<GroupMembershipChangedAuditData> { new GroupMembershipChangedAuditData { Id = "a1", Operation = "Remove owner from group", Target = "[{\"ID\":\"User_" + internalUser + "\",\"Type\":1}]" } });
            var principals = new Mock<IPrincipalRepository>();
            // User details for the internal guid are supplied, so the only reason that member has
            // no row is the guests-only scope.
            principals.Setup(p => p.GetUsersDetailsByUserGuid(7, It.IsAny<List<Guid>>(), It.IsAny<CancellationToken>()))
                .ReturnsAsync(new[] { new UserInfo { Id = internalUser, Name = "ann" } });
            var filters = new Filters(null, null, new Dictionary<Guid, FilterSelection>(), null, CancellationToken.None);
            filters.AddFilterValue(BuiltinFilters.TenantsFilter, new FilterValue<int>(7));
            filters.AddFilterValue(BuiltinFilters.SiteCollectionsFilter, new FilterValue<int>(4));
            filters.AddFilterValue(BuiltinFilters.GroupsFilter, new FilterValue<int>(1));
            filters.AddFilterValue(BuiltinFilters.PermissionsReviewFilter, new FilterValue<int>(3));
            var security = new Mock<IPointSecurityContext>();
            // Only group 1 is visible to the user.
            security.Setup(s => s.GetGroupPermissions(7)).Returns(new PointUserGroupPermissions { DatabaseIdsWithPermissions = new HashSet<int> { 1 } });
            var report = new PermissionsReviewGroupMembershipReport(Mock.Of<ITenantRepository>(), groups.Object, audit.Object, principals.Object,
                tasks.Object, policies.Object, AutoMapperConfig.ConfigureMapper());

            await report.LoadReportData(filters, security.Object, CancellationToken.None);

            // Exactly one row, and it is the guest.
            var row = Assert.Single((IEnumerable<PermissionsReviewGroupMembershipViewModel>)report.GetGeneratedReportData());
            Assert.Equal("guest", row.Username);
        }
    }
}

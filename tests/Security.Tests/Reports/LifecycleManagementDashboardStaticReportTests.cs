/*
 * Checks the lifecycle management dashboard's inactive-resource counts for tenant 7 under two
 * settings of the inactive-content days option. Inactive content comes from a mocked sites
 * repository and governance reviews from a mocked task repository. The real AutoMapper
 * configuration maps the results into the dashboard data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using MivaVex.SecurityManager.Reports.LifecycleManagement.Governance;
using Moq;
using Xunit;

namespace Security.Tests.Reports
{
    public class LifecycleManagementDashboardStaticReportTests
    {
        /// <summary>
        /// Sites last used 100 and 10 days ago, a team last used 200 days ago and an unused site kept
        /// for five more days; the inactive-content days option decides which count as inactive.
        /// </summary>
        [Theory]
        [InlineData(90, 2, 1)]
        [InlineData(120, 1, null)]
        public async Task InactiveResourcesAreCountedAgainstTheInactiveContentDaysOption(int inactiveContentDays, int total, int? inactiveSites)
        {
            // Every date is built from today, so the day counts hold whenever the test runs.
            var today = DateTime.Today;
            var sites = new Mock<ISitesRepository>();
            sites.Setup(s => s.GetInactiveContentAsync(7, It.IsAny<PointUserSitePermissions>(), It.IsAny<PointUserGroupPermissions>(), It.IsAny<List<int>>(), It.IsAny<CancellationToken>()))
                .ReturnsAsync(new[]
                {
                    new InactiveContentDto { DatabaseId = 1, SiteType = SiteTypeEnum.ClassicSite, SharePointLastActivityDate = today.AddDays(-100) },
                    new InactiveContentDto { DatabaseId = 2, SiteType = SiteTypeEnum.ClassicSite, SharePointLastActivityDate = today.AddDays(-10) },
                    new InactiveContentDto { DatabaseId = 3, SiteType = SiteTypeEnum.Team, SharePointLastActivityDate = today.AddDays(-200) },
                    new InactiveContentDto { DatabaseId = 4, SiteType = SiteTypeEnum.ClassicSite, KeepUntilDate = today.AddDays(5) },
                });
            var tasks = new Mock<ITaskRepository>();
            // Reviews exist for sites 1 and 3, and only the one for site 3 carries a task id. The
            // admin-action count stays 1 even at 120 days, when site 1 no longer counts as
            // inactive, so it follows these reviews rather than the day threshold.
            tasks.Setup(t => t.GetInactiveContentGovernanceInfos(7, null, null)).ReturnsAsync(new[]
            {
                new InactiveSiteContentGovernanceInfo { DatabaseId = 1, RequestDate = today, Status = TaskStatusEnum.NotStarted },
                new InactiveSiteContentGovernanceInfo { DatabaseId = 3, RequestDate = today, Status = TaskStatusEnum.NotStarted, TaskId = 12 },
            });
            var options = new Mock<IGlobalOptionsService>();
            options.Setup(o => o.GetOption_Integer(OptionIDEnum.InactiveContentDays)).ReturnsAsync(inactiveContentDays);
            var filters = new Mock<IFilters>();
            filters.Setup(f => f.GetFilterValue<int>(BuiltinFilters.TenantsFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>()))
                .Returns(new FilterValue<int>(7));
            var security = new Mock<IPointSecurityContext>();
            security.Setup(s => s.GetBasePermissions(7)).Returns(new PointUserPermissionsBase { PointRolePermissions = PointRBSBasePermissionsEnum.ViewLifecycleManagementDashboard });
            var report = new LifecycleManagementDashboardStaticReport(null, sites.Object, tasks.Object, options.Object, AutoMapperConfig.ConfigureMapper());

            await report.LoadReportData(filters.Object, security.Object, CancellationToken.None);

            var data = (LifecycleManagementDashboardStaticDTO)report.GetGeneratedReportData();
            Assert.Equal(ReportStateEnum.Ok, report.ReportState);
            // At 90 days, site 1 (100 days idle) and the team (200) pass the threshold, giving 2.
            // At 120 days only the team does, giving 1. Site 2, at 10 days, counts under neither
            // setting. Neither does site 4, which has no activity date and is kept for five more
            // days.
            Assert.Equal(total, data.TotalInactiveResources);
            // A site count of zero, as at 120 days, is expected as null rather than 0.
            Assert.Equal(inactiveSites, data.InactiveSites);
            Assert.Equal(1, data.InactiveTeams);
            // No group appears in the data, so the group count is null rather than zero.
            Assert.Null(data.InactiveGroups);
            // Only the review of site 1 has no task yet.
            Assert.Equal(1, data.RequireAdminAction);
        }
    }
}

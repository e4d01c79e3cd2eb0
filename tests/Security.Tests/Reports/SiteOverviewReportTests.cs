/*
 * Checks that the site overview report, given one active site of tenant 7 (database id 4) and one
 * enabled access-review policy on that site, yields a single row whose only policy has id 11 and
 * type PermissionsReview. The repositories, filters and security context are Moq mocks. The report
 * is built over them, LoadReportData is awaited, and only then are its state and generated data
 * read.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper;
using MivaVex.SecurityManager.Reports.ReportViews;
using MivaVex.SecurityManager.Reports.SiteDetailsReports;
using Moq;
using Xunit;

namespace Security.Tests.Reports
{
    public class SiteOverviewReportTests
    {
        /// <summary>
        /// A site under an access-review policy lists that policy typed as a permissions review,
        /// not as a governance automation.
        /// </summary>
        [Fact]
        public async Task LoadReportData_TypesAccessReviewPolicyAsPermissionsReview()
        {
            var sites = new Mock<ISitesRepository>();
            // Tenant 7 ties the mocks together. The tenant filter yields 7, and the site list,
            // review policies, governance policies and permissions are all set up for 7. A report
            // that asked for another tenant would get Moq defaults instead of these values.
            sites.Setup(s => s.GetAllSiteInfosAsync(7, It.IsAny<PointUserSitePermissions>(), It.IsAny<CancellationToken>()))
                .ReturnsAsync(new[] { new SiteInfo { DatabaseId = 4, TenantId = 7, SiteName = "Sales", State = SiteStateEnum.Active } });
            var reviewPolicies = new Mock<IPermissionsReviewPolicyRepository>();
            // The policy's DatabaseId 4 matches the site's DatabaseId. Because the asserted row
            // carries policy 11, this shared id is the link the test relies on.
            reviewPolicies.Setup(r => r.GetPermissionsReviewSitesAndPolicies(7))
                .ReturnsAsync(new[] { new PermissionReviewSitePolicyDTO { DatabaseId = 4, PolicyId = 11, PolicyName = "Quarterly review", PolicyIsEnabled = true } });
            var governancePolicies = new Mock<IPolicyEnforcementRepository>();
            // There are no governance policies, so the single policy on the row can only come from
            // the review repository.
            governancePolicies.Setup(r => r.GetAllPolicies(7, false)).ReturnsAsync(new PolicyInfo[0]);
            var filters = new Mock<IFilters>();
            filters.Setup(f => f.GetFilterValue<int>(BuiltinFilters.TenantsFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>())).Returns(new FilterValue<int>(7));
            var security = new Mock<IPointSecurityContext>();
            security.Setup(s => s.GetSitePermissions(7)).Returns(new PointUserSitePermissions());
            security.Setup(s => s.GetBasePermissions(7)).Returns(new PointUserPermissionsBase { PointRolePermissions = PointRBSBasePermissionsEnum.GlobalRead });
            var report = new SiteOverviewReport(null, sites.Object, new ReportViewService(Mock.Of<IReportViewJsonProvider>()),
                reviewPolicies.Object, governancePolicies.Object, AutoMapperConfig.ConfigureMapper());

            await report.LoadReportData(filters.Object, security.Object, CancellationToken.None);

            Assert.Equal(ReportStateEnum.Ok, report.ReportState);
            // Assert.Single fails on zero rows and on more than one row. The generated data is
            // cast to SiteOverviewGridViewModel rows before it is counted.
            var row = Assert.Single((IEnumerable<SiteOverviewGridViewModel>)report.GetGeneratedReportData());
            var policy = Assert.Single(row.PolicyInfo);
            // Comparing a tuple checks the id and the type in one assertion.
            Assert.Equal((11, PolicyTypeEnum.PermissionsReview), (policy.Id, policy.Type));
        }
    }
}

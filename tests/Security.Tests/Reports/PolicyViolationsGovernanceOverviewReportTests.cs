/*
 * Covers the policy violations governance overview for tenant 7, built by the arrange helper over
 * a mocked enforcement repository with the given role permissions. With GlobalWrite, the
 * repository's summary is spread over one row per policy type, and the active task statuses are
 * requested. With only GlobalRead, the repository is never queried and no data is produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.PolicyReports;
using MivaVex.SecurityManager.Reports.PolicyReports.Governance;
using Moq;
using Xunit;

namespace Security.Tests.Reports
{
    public class PolicyViolationsGovernanceOverviewReportTests
    {
        /// <summary>
        /// Hands back the repository mock as well, so each test can add its own setups and
        /// verifications after the report is built.
        /// </summary>
        private static (PolicyViolationsGovernanceOverviewReport Report, Mock<IPolicyEnforcementRepository> Repository, IFilters Filters, IPointSecurityContext Security) arrange(PointRBSBasePermissionsEnum permissions)
        {
            var repository = new Mock<IPolicyEnforcementRepository>();
            var filters = new Mock<IFilters>();
            filters.Setup(f => f.GetFilterValue<int>(BuiltinFilters.TenantsFilter, It.IsAny<bool>(), It.IsAny<bool>(), It.IsAny<bool>()))
                .Returns(new FilterValue<int>(7));
            var security = new Mock<IPointSecurityContext>();
            security.Setup(s => s.GetBasePermissions(7)).Returns(new PointUserPermissionsBase { PointRolePermissions = permissions });
            return (new PolicyViolationsGovernanceOverviewReport(null, repository.Object), repository, filters.Object, security.Object);
        }

        [Fact]
        public async Task EveryPolicyTypeButBrokenPermissionsGetsARowWithTheActiveViolationsOfTheFilteredTenant()
        {
            var (report, repository, filters, security) = arrange(PointRBSBasePermissionsEnum.GlobalWrite);
            IEnumerable<TaskStatusEnum> statuses = null;
            // The callback records which task statuses the report asks for; the expected list is
            // NotStarted then AwaitingApproval, in that order.
            repository.Setup(r => r.GetPolicyViolationsSummary(7, It.IsAny<IEnumerable<TaskStatusEnum>>()))
                .Callback<int, IEnumerable<TaskStatusEnum>>((tenant, status) => statuses = status)
                .ReturnsAsync(new[] { new PolicyViolationSummary { PolicyType = PolicyTypeEnum.MaxGroupOwners, ImpactedResources = 4 } });

            await report.LoadReportData(filters, security, CancellationToken.None);

            var rows = ((IEnumerable<PolicyViolationsGovernanceGridViewModel>)report.GetGeneratedReportData()).ToList();
            Assert.Equal(ReportStateEnum.Ok, report.ReportState);
            Assert.Equal(new[] { TaskStatusEnum.NotStarted, TaskStatusEnum.AwaitingApproval }, statuses);
            // Enum.GetValues lists an aliased value once per name, so Distinct counts each value
            // once. One is then subtracted for the broken-permissions policy type, which gets no
            // row.
            Assert.Equal(Enum.GetValues(typeof(PolicyTypeEnum)).Cast<PolicyTypeEnum>().Distinct().Count() - 1, rows.Count);
            Assert.DoesNotContain(rows, r => r.PolicyType == PolicyTypeEnum.SiteConfigurationPolicy_BrokenPermissions);
            Assert.Equal(4, rows.Single(r => r.PolicyType == PolicyTypeEnum.MaxGroupOwners).ImpactedResources);
            // Policy types absent from the summary still get a row, with zero impacted resources.
            Assert.All(rows.Where(r => r.PolicyType != PolicyTypeEnum.MaxGroupOwners), r => Assert.Equal(0, r.ImpactedResources));
            // Rows are expected in name order, compared with an ascending OrderBy of the same
            // names.
            Assert.Equal(rows.Select(r => r.Name).OrderBy(n => n), rows.Select(r => r.Name));
        }

        [Fact]
        public async Task WithoutGlobalWriteNothingIsLoaded()
        {
            var (report, repository, filters, security) = arrange(PointRBSBasePermissionsEnum.GlobalRead);

            await report.LoadReportData(filters, security, CancellationToken.None);

            repository.Verify(r => r.GetPolicyViolationsSummary(It.IsAny<int>(), It.IsAny<IEnumerable<TaskStatusEnum>>()), Times.Never);
            // Without the write permission, the generated data stays null rather than becoming an
            // empty list.
            Assert.Null(report.GetGeneratedReportData());
        }
    }
}
